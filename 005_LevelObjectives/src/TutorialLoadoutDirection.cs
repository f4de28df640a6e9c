/// <summary>
/// Fills the label with the upper-cased swipe direction that TutorialSlowdownTrigger gives for
/// m_TrickName, refreshed each time the component is enabled.
/// </summary>
[UnityEngine.RequireComponent(typeof(UILabel))]
public class TutorialLoadoutDirection : UnityEngine.MonoBehaviour
{
   [UnityEngine.SerializeField]
   private UILabel m_UILabel;
   [UnityEngine.SerializeField]
   [UILocalisationAttribute(null)]
   private string m_TrickName;
   private void OnEnable()
   {
      m_UILabel.text = TutorialSlowdownTrigger.GetSwipeDirection(m_TrickName).ToString().ToUpper();
   }
}
