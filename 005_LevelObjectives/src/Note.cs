/*
 * Lets a GameObject carry a multiline free-text note edited in the inspector.
 */
using UnityEngine;

public class Note : MonoBehaviour
{
    [Multiline]
    public string note;
}
