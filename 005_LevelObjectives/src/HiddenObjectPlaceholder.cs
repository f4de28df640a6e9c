/*
 * Scene marker that registers with HiddenObjectController while enabled and deregisters when
 * disabled. Any collider entering its trigger counts as one collected object.
 */
using UnityEngine;


//Uses HiddenObjectController singleton.
public class HiddenObjectPlaceholder : MonoBehaviour
{
    #region Implement Monobehaviour

    void OnEnable()
    {
        HiddenObjectController.Instance.RegisterHiddenObjectPlaceholder(this);
    }

    void OnDisable()
    {
        HiddenObjectController.Instance.DeregisterHiddenObjectPlaceholder(this);
    }

    void OnTriggerEnter(Collider other)
    {
        HiddenObjectController.Instance.ObjectCollected();
    }

    #endregion
}
