/// <summary>
/// Turns tutorial panels on and off through the UI singleton, but only for panels found as children
/// of m_Transform. TutorialDisplay scans the children by name and calls DisplayPanel for the first
/// match, or logs an error if none matches. HideAllTutorials hides each child that is currently
/// active. DisablePanelCallback passes straight through to the UI.
/// </summary>
public class TutorialPanelController : SingletonMonoBehaviour<TutorialPanelController>
{
   public void TutorialDisplay(string panelName, bool show)
   {
      for (int num = 0; num < m_Transform.childCount; num++)
      {
         if (((UnityEngine.Object)m_Transform.GetChild(num)).name == panelName)
         {
            SingletonMonoBehaviour<UI>.Instance.DisplayPanel(panelName, show);

            return;
         }
      }

      UnityEngine.Debug.LogError(jf.axu(375669299), ((UnityEngine.Component)this).gameObject);
   }
   public void HideAllTutorials()
   {
      for (int num = 0; num < m_Transform.childCount; num++)
      {
         UnityEngine.Transform child = m_Transform.GetChild(num);

         if (((UnityEngine.Component)child).gameObject.activeSelf)
         {
            SingletonMonoBehaviour<UI>.Instance.DisplayPanel(((UnityEngine.Object)child).name, false);
         }
      }
   }
   public void DisablePanelCallback()
   {
      SingletonMonoBehaviour<UI>.Instance.DisablePanelCallback();
   }
}
