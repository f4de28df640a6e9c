/*
 * Singleton start screen: StartGame plays an optional sound, shows a click blocker, and one second
 * later asks the front-end state to play a level.
 */
using UnityEngine;


public class WelcomeScreen : UISingletonScreen<WelcomeScreen>
{
	protected override string m_ScreenName
	{
		get
		{
			return this.name;
		}
	}
	
	[SerializeField]
	private FFPooledAudio.FFSoundMarker m_StartGameSound;
	[SerializeField]
	private GameObject m_ClickBlocker;
	
	public override void ShowMenu()
	{
		base.ShowMenu();
		m_ClickBlocker.SetActive(false);
	}

	public void StartGame()
	{
		if (m_StartGameSound != null)
		{
			m_StartGameSound.Play(null);
		}
		// MonoBehaviour.Invoke calls the method by name after the delay; the blocker stops repeat
		// presses while waiting and ShowMenu hides it again.
		Invoke("StartMenuTransitionOut",1f);
		m_ClickBlocker.SetActive(true);
	}
	
	private void StartMenuTransitionOut()
	{

		SingletonMonoBehaviour<GameController>.Instance.GetFirstActiveState<GameStates.FrontEndState>().PlayLevel(null);
	}
	
}
