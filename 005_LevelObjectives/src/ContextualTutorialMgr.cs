using UnityEngine;
using System.Collections.Generic;

public class ContextualTutorialMgr : SingletonMonoBehaviour<ContextualTutorialMgr>
{
    [SerializeField]
    [Tooltip("The priority system is still respected. If the level has higher priority tutorials, they will override the levelstart tutorials, but if a levelstart tutorial has an equal or higher priority, it will be shown and the track tutorials won't be")]
    private List<ContextualTutorialData> m_LevelStartTutorials = new List<ContextualTutorialData>();

    //these are tutorials that are active this level.
    //PlayerPrefs are queried to try to avoid unnecessarily showing tutorials that've already been seen
    private List<ContextualTutorialTrigger> m_EnabledTutorials = new List<ContextualTutorialTrigger>();

    //used to only trigger one tutorial in the event of multiple individual tutorials hitting the player at once
    private int triggerCheck = 0;

    //for debugging
    [System.NonSerialized]
    public bool EnableTriggers = true;
    
    public void Start()
    {
        // Highlighting waits until the level intro ends, after the triggers have registered in
        // OnEnable.
        SingletonMonoBehaviour<GameController>.Instance.OnLevelIntroDidEnd += () => { HighlightTutorialTriggers(); };
    }

    internal void LevelStartRegister(ContextualTutorialTrigger pScript)
    {
        if(!m_EnabledTutorials.Contains(pScript))
        {
            m_EnabledTutorials.Add(pScript);
        }
        else
        {
            Debug.LogError("An attempt was made to register a contextual tutorial trigger that was already registered.", pScript.gameObject);
        }
    }

    internal void UnregisterTrigger(ContextualTutorialTrigger pScript)
    {
        int removeIndex = m_EnabledTutorials.IndexOf(pScript);
        if(removeIndex != -1)
        {
            m_EnabledTutorials.RemoveAt(removeIndex);
        }
        else
        {
            Debug.LogError("An attempt was made to unregister a ContextualTutorialTrigger that is not currently registered.", pScript.gameObject);
        }
    }

    /// <summary>
    /// Only the first trigger after each highlight pass shows a panel; the counter is reset in
    /// HighlightTutorialTriggers.
    /// </summary>
    public void OnTrigger(ContextualTutorialTrigger pTrigger)
    {
        //first trigger only
        if(triggerCheck == 0)
        {
            TriggerSingleTutorial(pTrigger.Data);
            // Turning the colliders off stops further trigger events while the panel shows.
            DisableTriggers();
            triggerCheck++;
        }
    }

    private void TriggerSingleTutorial(ContextualTutorialData pData)
    {
        TutorialPanelController.Instance.TutorialDisplay(pData.TutorialPanelName, true);
        // Counted when the panel is shown, whether or not the player reads it.
        pData.TriggerCount++;
    }

    private void HighlightTutorialTriggers()
    {
        //resetting the trigger counter
        triggerCheck = 0;

        // Starting at -1 means that with no eligible tutorials any level start tutorial of
        // priority 0 or more wins, and that negative priorities never win.
        int HighestPriority = -1;
        List<ContextualTutorialTrigger> TutorialToHighlight = new List<ContextualTutorialTrigger>();

        if (EnableTriggers)
        {
            //figuring out the highest priority that should be shown this level
            //then creating a list of triggers with that priority
            for (int i = 0; i < m_EnabledTutorials.Count; i++)
            {
                var current = m_EnabledTutorials[i];
                if (current.Data.CanShow())
                {
                    if (current.Data.Priority > HighestPriority)
                    {
                        TutorialToHighlight.Clear();
                        HighestPriority = current.Data.Priority;
                    }

                    if (current.Data.Priority == HighestPriority)
                    {
                        TutorialToHighlight.Add(current);
                    }
                }
            }

            //determining if a levelstart tutorial should be played instead
            List<ContextualTutorialData> levelStartTut = GetEligibleLevelStartTutorials();
            // A tie goes to the level start tutorial, which is shown at once; a track trigger
            // needs a strictly higher priority to win.
            if(levelStartTut.Count > 0 && levelStartTut[0].Priority >= HighestPriority)
            {
                TutorialToHighlight.Clear();
                TriggerSingleTutorial(levelStartTut[Random.Range(0, levelStartTut.Count)]);
            }
        }

        //removing highlights on non-enabled triggers, enabling highlights on the list of chosen triggers
        for(int i = 0;i < m_EnabledTutorials.Count;i++)
        {
            var current = m_EnabledTutorials[i];
            current.ColliderEnabled = TutorialToHighlight.Contains(current);
        }
    }

    /// <summary>
    /// Returns list of level start tutorials with highest priority.
    /// returns empty list if no eligible tutorials.
    /// </summary>
    private List<ContextualTutorialData> GetEligibleLevelStartTutorials()
    {
        int HighestPriority = -1;

        List<ContextualTutorialData> levelStartTut = new List<ContextualTutorialData>();

        for (int i = 0; i < m_LevelStartTutorials.Count; i++)
        {
            var current = m_LevelStartTutorials[i];

            if (current.CanShow())
            {
                if (current.Priority > HighestPriority)
                {
                    HighestPriority = current.Priority;
                    levelStartTut.Clear();
                }

                if (current.Priority == HighestPriority)
                {
                    levelStartTut.Add(current);
                }
            }
        }

        return levelStartTut;
    }

    private void DisableTriggers()
    {
        for (int i = 0; i < m_EnabledTutorials.Count; i++)
        {
            var current = m_EnabledTutorials[i];
            current.ColliderEnabled = false;
        }
    }
}
