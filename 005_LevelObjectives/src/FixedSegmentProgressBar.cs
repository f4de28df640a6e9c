/*
 * Draws a progress value from 0 to 1 as a row of segment objects, each scaled by the share of its
 * own part it has filled. For example, 4 segments at 0.6 give 2.4: two segments full, the third at
 * 0.4 and the fourth hidden. It also runs in edit mode, so changes made in the inspector are
 * redrawn by Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedSegmentProgressBar : MonoBehaviour
{
    [SerializeField]
    [Header("~ Values ~")]
    [Range(0f, 1f)]
    private float m_Value;
    public float value
    {
        get
        {
            return m_Value;
        }
        set
        {
            SetValue(value);
        }
    }

    private float LastValue = 0.0f;
    
    [Header("~ Segments ~")]
    [SerializeField]
    private GameObject[] m_Segments;

    public float LastSegmentPercentage
    {
        get
        {
            // With 4 segments at 0.6, the index is 2 and that segment starts at 0.5, so the result
            // is 0.1 on the overall scale, not a fraction of one segment.
            int index = Mathf.FloorToInt(m_Segments.Length * m_Value);
            float segmentValue = index * (1f / m_Segments.Length);
            return value - segmentValue;
        }
    }

    private void Awake()
    {
        // Ensure that the values are updated correctly.
        m_Value = 1.0f;
        SetValue(0.0f, true);
    }

    private void Update()
    {
        // Redraws only when the value differs from the last one drawn; SetValue without
        // forceRefresh relies on this.
        if (LastValue != m_Value)
        {
            UpdateSegments(m_Value);
        }
    }

    public void SetValue(float newValue, bool forceRefresh = false)
    {
        m_Value = newValue;
        if (forceRefresh)
        {
            UpdateSegments(m_Value);
        }
    }

    private void UpdateSegments(float value)
    {
        // LastValue stores the clamped value.
        LastValue = Mathf.Clamp01(value);
        float segmentValue = LastValue * m_Segments.Length;

        for (int i = 0; i < m_Segments.Length; i++)
        {
            // Each segment takes the part of the scaled value that falls within it, clamped to
            // between 0 and 1.
            SetSegmentProgress(m_Segments[i], Mathf.Clamp01(segmentValue - i));
        }
    }

    protected virtual void SetSegmentProgress(GameObject segment, float progress)
    {
        // Empty segments are deactivated rather than scaled to zero, and SetActive is called only
        // when the state actually changes.
        bool newActiveState = progress > 0.0f;
        if (segment.activeInHierarchy != newActiveState)
        {
            segment.SetActive(newActiveState);
        }
        if (newActiveState)
        {
            segment.transform.localScale = Vector3.one * progress;
        }
    }
}
