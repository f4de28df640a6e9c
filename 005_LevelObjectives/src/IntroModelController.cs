/*
 * Exposes a UV animator and a transform, both assigned in the inspector, as read-only properties
 * for other scripts.
 */
using UnityEngine;

public class IntroModelController : MonoBehaviour
{

    [SerializeField]
    private AnimateUVs _UVAnimator;

    [SerializeField]
    private Transform _PeteCarpetPosition;



    public AnimateUVs carpetAnimator
    {
        get { return _UVAnimator; }
    }

    public Transform peteCarpetPosition
    {
        get { return _PeteCarpetPosition; }
    }


}
