/*
 * Runs the assigned EventDelegate when an OnDoubleClick message arrives, if one is set.
 */
using UnityEngine;

public class DoubleClick : MonoBehaviour
{
    public EventDelegate DoubleClickResponse;

    void OnDoubleClick()
    {
        if (DoubleClickResponse != null)
        {
            DoubleClickResponse.Execute();
        }
    }
}
