/*
 * In play mode, switches its GameObject back on whenever it is deactivated.
 */
using UnityEngine;

public class DisableError : MonoBehaviour
{
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        if(Application.isPlaying)
        {
            gameObject.SetActive(true);
        }
    }
}
