/*
 * Keeps the list of hidden-object placeholders, which add and remove themselves as they are
 * enabled and disabled, and counts collections. Each collection raises CollectedHiddenObject with
 * the running total. On level start it resets the count and keeps or disables placeholders
 * depending on the loaded objectives. Level end or CompletedObjective deregisters them all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using LevelObjectives;
using Competitions;

public class HiddenObjectController : SingletonMonoBehaviour<HiddenObjectController>
{
    //Hidden Object Object Instance
    HiddenObjectObjInstance m_ObjInstance;

    GameObject[] m_secretInstances;
    GameObject m_SecretHiddenObject;
    List<HiddenObjectPlaceholder> m_HiddenObjectPlaceholders = new List<HiddenObjectPlaceholder>();

    private int m_ObjectsCollected = 0;

    public GameObject HiddenObject { get { return m_SecretHiddenObject; } set { m_SecretHiddenObject = value; } }
    public int ObjectCount { get { return m_HiddenObjectPlaceholders.Count; } }
    public int ObjectsCollected { get { return m_ObjectsCollected; } }

    public delegate void OnCollectedHiddenObject(int count);
    /// <summary>
    /// Subscribers receive the number collected so far in the current level.
    /// </summary>
    public event OnCollectedHiddenObject CollectedHiddenObject;


    public void ObjectCollected()
    {
        m_ObjectsCollected++;

        if (CollectedHiddenObject != null)
            CollectedHiddenObject(m_ObjectsCollected);
    }


    void Start()
    {
        SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += OnLevelStarted;
        SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd += OnLevelDidEnd;
    }

    private void OnLevelStarted()
    {
        m_ObjectsCollected = 0;

        IList<LevelObjectiveInstance> objectives = SingletonMonoBehaviour<CompetitionController>.Instance.LevelObjectiveMgr.GetLoadedObjectives();
        // Starts true, so a level with no objectives counts as present. In the loop the flag takes
        // the value for each objective in turn and stops at the first incomplete
        // HiddenObjectObjInstance. For example, [complete hidden, other] ends false.
        bool hiddenObjectObjectivePresent = true;

        for (int i = 0; i < objectives.Count; i++)
        {
            bool isValue1 = objectives[i].GetType() == typeof(HiddenObjectObjInstance);
            bool isValue2 = objectives[i].IsComplete;
            hiddenObjectObjectivePresent = isValue1 && !isValue2;

            if (hiddenObjectObjectivePresent)
            {
                break;
            }
        }


        if (hiddenObjectObjectivePresent)
        {
            for (int i = 0; i < (m_HiddenObjectPlaceholders.Count) - 1; i++)
            {
                m_HiddenObjectPlaceholders[i].gameObject.SetActive(true);
            }
        }
        else
        {
            int j = 0;
            // Each SetActive(false) runs the placeholder's OnDisable, which deregisters it and
            // shortens the list. Index 0 is therefore taken on every pass until the list is empty.
            while (m_HiddenObjectPlaceholders.Count > 0)
            {
                m_HiddenObjectPlaceholders[j].gameObject.SetActive(false);
                j = 0;
            }
        }
    }

    private void OnLevelDidEnd()
    {
        // Walks backwards because each deregister removes an element from this list.
        for (int i = m_HiddenObjectPlaceholders.Count - 1; i >= 0; i--)
        {
            DeregisterHiddenObjectPlaceholder(m_HiddenObjectPlaceholders[i]);
        }
    }

    public void CompletedObjective()
    {
        for (int i = m_HiddenObjectPlaceholders.Count - 1; i >= 0; i--)
        {
            DeregisterHiddenObjectPlaceholder(m_HiddenObjectPlaceholders[i]);
        }
    }

    #region Registration/Unregistration of Placeholders

    /// <summary>
    /// Called from HiddenObjectPlaceholder.OnEnable.
    /// </summary>
    public void RegisterHiddenObjectPlaceholder(HiddenObjectPlaceholder placeholder)
    {
        m_HiddenObjectPlaceholders.Add(placeholder);
    }

    public void DeregisterHiddenObjectPlaceholder(HiddenObjectPlaceholder placeholder)
    {
        m_HiddenObjectPlaceholders.Remove(placeholder);
    }

    #endregion

}
