/*
 * On enable, passes the achievement manager's logged-in state to Generic.HideChildren for this
 * transform and resets both Game Center and login toggles to show their off sprite.
 */
using UnityEngine;

public class SocialAPITest : MonoBehaviour {

	void OnEnable() {
		Generic.HideChildren( transform, SingletonMonoBehaviour<FFAchievements.FFAchievementManager>.Instance.LoggedIn );
		SingletonMonoBehaviour<UI>.Instance.GetSprite( "cb gamecenter off" ).gameObject.SetActive( true );
		SingletonMonoBehaviour<UI>.Instance.GetSprite( "cb gamecenter on" ).gameObject.SetActive( false );
		SingletonMonoBehaviour<UI>.Instance.GetSprite( "cb login off" ).gameObject.SetActive( true );
		SingletonMonoBehaviour<UI>.Instance.GetSprite( "cb login on" ).gameObject.SetActive( false );
	}
}
