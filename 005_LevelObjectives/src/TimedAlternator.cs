using UnityEngine;

public class TimedAlternator : MonoBehaviour
{
    #region Public variables
    /// <summary>
    /// Array of GameObjects to alternate between
    /// </summary>
    public GameObject[] AlternatingGameObjects;

    /// <summary>Amount of time for each gameObject to be visible</summary>
    public float TimePerObject;
    #endregion

    #region Private variables
    /// <summary>
    /// Points at the object to show on the next switch, so the first object only appears after
    /// TimePerObject has passed.
    /// </summary>
    int m_CurrentObjectIndex;
    float m_TimeSinceObjectIndexChanged;
    #endregion

    #region Utility methods
    // Use this for initialization
    void Start()
    {
        m_CurrentObjectIndex = 0;
    }

    // Update is called once per frame
    void Update()
    {
        m_TimeSinceObjectIndexChanged += Time.deltaTime;

        // A long frame can make several switches in one Update. A TimePerObject of zero or less
        // makes one switch per frame.
        while (m_TimeSinceObjectIndexChanged >= TimePerObject)
        {
            m_TimeSinceObjectIndexChanged -= TimePerObject;

            if (AlternatingGameObjects != null && AlternatingGameObjects.Length > 0)
            {
                for (int i = 0; i < AlternatingGameObjects.Length; i++)
                {
                    AlternatingGameObjects[i].SetActive(i == m_CurrentObjectIndex);
                }

                // Wraps around, so with 3 objects the shown order is 0, 1, 2, 0, and so on.
                m_CurrentObjectIndex = (m_CurrentObjectIndex + 1) % AlternatingGameObjects.Length;
            }

            if (TimePerObject <= 0f)
            {
                m_TimeSinceObjectIndexChanged = 0f;
                break;
            }
        }
    }
    #endregion
}
