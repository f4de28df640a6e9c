/// <summary>
/// Shows and hides one UIPanel with a request count. The first AddShowRequest activates the panel,
/// and the ReleaseShowRequest that brings the count back to zero deactivates it. Calls must come in
/// pairs: releasing below zero only logs an error and leaves the count negative.
/// </summary>
public class TutorialFadeController : SingletonMonoBehaviour<TutorialFadeController>
{
   [UnityEngine.SerializeField]
   private UIPanel m_TargetPanel;
   private int m_ShowRequestCount;
   public int PanelDepth
   {
      get
      {
         return m_TargetPanel.depth;
      }
   }
   public void AddShowRequest()
   {
      m_ShowRequestCount++;

      if (m_ShowRequestCount == 1)
      {
         ((UnityEngine.Component)m_TargetPanel).gameObject.SetActive(true);
      }
   }
   public void ReleaseShowRequest()
   {
      m_ShowRequestCount--;

      if (m_ShowRequestCount == 0)
      {
         ((UnityEngine.Component)m_TargetPanel).gameObject.SetActive(false);
      }

      if (m_ShowRequestCount < 0)
      {
         UnityEngine.Debug.LogError(jf.axu(375676244));
      }
   }
}
