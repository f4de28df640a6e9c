using System.Linq;
using UnityEngine;

/// <summary>
/// BE CAREFUL - DO NOT CHANGE NAMES OF GAME OBJECTS IN PANELS USING A TAB SET-UP.  These game objects will have
/// the panel name prepended to them  when checking for targets in the ZoomController.
/// </summary>
public class SwipeNavigationBar : MonoBehaviour {
	[Tooltip("Highlight behind the buttons to indicate the active page (can be null)")]
	[SerializeField] SpringPosition m_Highlight;
	[SerializeField][Tooltip("If true, highlight will snap to target position immediately on focus complete events.")] bool m_SnapHighlightOnComplete;
	/// <summary>
	/// Static, so the active button is shared across every navigation bar instance.
	/// </summary>
	static GameObject s_ActiveButton;
	[SerializeField] UISwipeMenu m_SwipeMenu;
	[SerializeField] GameObject m_InitialButton;
	TweenGroupController m_TweenGroupController;

	private void Start() {
		m_TweenGroupController = GetComponent<TweenGroupController>();
		// Runs before the focus events are subscribed, so the initial centering's focus change
		// does not drive the highlight.
		ButtonEvent_NavButtonPressed(m_InitialButton);
		m_SwipeMenu.OnFocusChangeStarted += OnFocusChangeStarted;
		m_SwipeMenu.OnFocusChangeComplete += OnFocusChangeComplete;
	}

	private void OnFocusChangeStarted(UISwipeMenuPanel a) {
		UpdateHighlight(a.name, false);
	}


	private void OnFocusChangeComplete(UISwipeMenuPanel a) {
		UpdateHighlight(a.name, m_SnapHighlightOnComplete);
	}


	public static string GetCorePanelNameFromElement(string a) {
		// strip away the "Nav" prefix and "Button" postfixes
		// parent scene can sub optimally append this with "Go_" 
		// remember "name" field of any behaviour is always prepended by the new parent scene
		// so we can't reuse the same callbacks for "TabIn"/"TabOut" animations due to this

		return a.Replace(jf.axu(375681378), string.Empty).Replace(jf.axu(375681395), string.Empty);
	}

	private void UpdateHighlight(string a, bool b) {
		if (m_Highlight != null) {
			string path = jf.axu(375681357) + GetCorePanelNameFromElement(a);
			Transform t = transform.Find(path);
			if (t == null) {
				Debug.LogError(jf.axu(375681367) + path);
				return;
			}
		
			// Passes false so a highlight update never re-centers the menu, which would loop back
			// into these focus handlers.
			if (s_ActiveButton != t.gameObject) {
				ButtonEvent_NavButton(t.gameObject, false);
			}

			// Snap places the spring at the target and disables it; otherwise the spring animates
			// there.
			if (b) {
				m_Highlight.transform.localPosition = t.transform.localPosition;
				m_Highlight.target = t.transform.localPosition;
				m_Highlight.enabled = false;
			} else {
				m_Highlight.target = t.transform.localPosition;
				m_Highlight.enabled = true;
		
			}
		}
	}

	public void ButtonEvent_NavButtonPressed(GameObject a) {
		ButtonEvent_NavButton(a, true);
	}

	public void ButtonEvent_NavButton(GameObject a, bool b) {
		// Pressing the already active button does nothing, including no re-centering.
		if (s_ActiveButton == a) {
			return;
		}

		// FirstOrDefault returns null when no tween matches, and the implicit Unity bool check
		// skips it.
		UITweener c = a.GetComponents<UITweener>().Where(IsTabInTween).FirstOrDefault();
		if (c) {
			c.ResetToBeginning();
			c.PlayForward();
		}

		if (s_ActiveButton) {
			c = s_ActiveButton.GetComponents<UITweener>().Where(IsTabOutTween).FirstOrDefault();
			if (c) {
				c.ResetToBeginning();
				c.PlayForward();
			}
		}

		// Set before centering so focus events raised by CenterOnPanel see this button as already
		// active.
		s_ActiveButton = a;
		if (b) {
			m_SwipeMenu.CenterOnPanel(m_SwipeMenu.GetPanelFromName(jf.axu(375681378) + GetCorePanelNameFromElement(a.name)));
		}
	}

	bool IsTabInTween(UITweener a) {
		return a.tweenGroup == m_TweenGroupController.GetGroupFromName(jf.axu(375682797));
	}

	bool IsTabOutTween(UITweener a) {
		return a.tweenGroup == m_TweenGroupController.GetGroupFromName(jf.axu(375707400));
	}
}
