/*
 * Shows the earliest unfinished, visible level objective as HUD text. It plays a scale tween when
 * that text changes and hides the header and text once the manager's loaded count equals its
 * completed count. The manager and its objective list are fetched when a level is about to start,
 * or lazily from Update if nothing has been fetched yet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class UIMissionTextHUD : MonoBehaviour
{

    #region Inspector Members
    [SerializeField] private UILabel m_UIMissionText;
    [SerializeField] private UILabel m_UIMissionHeader;
    [SerializeField] private TweenGroupController m_TweenGroupController;
    #endregion

    #region Member Data
    private IList<LevelObjectives.LevelObjectiveInstance> m_LoadedObjectives;
    private LevelObjectives.LevelObjectiveMgr m_LevelObjectiveMgr;
    #endregion

    #region Unity Functions

    void Start()
    {
        // GameController must exist at Start; the handler refetches the list at each level start.
        SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += OnLevelWillStart;
    }

    private void OnLevelWillStart()
    {
        m_LevelObjectiveMgr = SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectives.LevelObjectiveMgr>();
        m_LoadedObjectives = m_LevelObjectiveMgr.GetLoadedObjectives();
    }

    void Update()
    {
        if (m_LoadedObjectives != null)
        {
            // Kept so the tween plays only when the shown objective's text differs from last
            // frame's.
            string initialText = m_UIMissionText.text;
            int objectiveCount = m_LoadedObjectives.Count;
            int numActiveObjectives = m_LevelObjectiveMgr.GetLoadedObjectiveCount();
            int numCompletedObjectives = m_LevelObjectiveMgr.GetCompletedObjectiveCount();
            int numTokensCollected = m_LevelObjectiveMgr.GetCompletedObjectiveCount(true);

            // Runs from first to last and stops at the earliest objective that is unfinished and
            // not hidden, so the text shows that objective.
            for (int i = 0; i < m_LoadedObjectives.Count; ++i)
            {
                if (!m_LoadedObjectives[i].IsComplete && !m_LoadedObjectives[i].IsHidden)
                {
                    m_UIMissionHeader.enabled = true;
                    m_UIMissionText.enabled = true;
                    m_UIMissionText.text = m_LoadedObjectives[i].GetFormattedAutomatic();
                    // See if we've changed.
                    if (m_UIMissionText.text != initialText)
                    {
                        m_TweenGroupController.PlayTweenGroupForward(kScaleInScaleOut, false);
                    }
                    break;
                }
                // Once it's all complete, make the old text dissappear.
                if (numActiveObjectives - numCompletedObjectives == 0)
                {
                    // Checked for each objective skipped before a visible unfinished one. With two
                    // loaded and one complete, 2 - 1 is not zero, so nothing hides. An empty list
                    // skips the loop and leaves the text as it was.
                    m_UIMissionHeader.enabled = false;
                    m_UIMissionText.enabled = false;
                }
            }
            return;
        }
        else if (m_LevelObjectiveMgr != null)
        {
            // The manager is known but the list is missing: fetch the list now and show it next
            // frame.
            m_LoadedObjectives = m_LevelObjectiveMgr.GetLoadedObjectives();
            return;
        }
        else
        {
            // Nothing is known yet: the manager must already be registered with the service
            // locator.
            m_LevelObjectiveMgr = SingletonMonoBehaviour<BrivaRo.DesignPatterns.ServiceLocators.ServiceLocator>.Instance.GetService<LevelObjectives.LevelObjectiveMgr>();
            m_LoadedObjectives = m_LevelObjectiveMgr.GetLoadedObjectives();
            return;
        }
    }
#endregion

}
