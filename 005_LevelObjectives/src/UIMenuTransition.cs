using UnityEngine;

/// <summary>
/// Controls the "shutter" transition that occurs between screens.
/// </summary>
public partial class UIMenuTransition : MonoBehaviour
{
        #region Member Data
        [SerializeField]
		TweenGroupController m_TweenGroupController;
		[SerializeField]
		GameObject m_Root;

	bool m_TransitionActive;

		System.Action m_Callback;
		System.Action m_ShutterOutCallback;
        #endregion
        #region Properties

    /// <summary>
    /// To know if the transitions are finished. Used to check when the user canv be let back io the menus
    /// </summary>
    public bool IsTransitionActive
	{
		get
		{
			return m_TransitionActive;
		}
	}
        #endregion

    #region Unity hooks
    void ActivateTransition(bool activate)
	{
		m_TransitionActive = activate;
	}

	void Start()
	{
		// One handler serves both groups and tells them apart by group name.
		m_TweenGroupController.OnTweenGroupFinished += OnShutterFinished;
		ActivateTransition(false);
	}
    #endregion

    #region Public Methods
    public void SetShuttersIn()
	{
		SetActive(true);
		// Jumps to fully covered with no animation and no callback.
		m_TweenGroupController.SetToEnd(kShutterUpGroup);
	}
	public void SetShuttersOut()
	{
		SetActive(false);
	}

    /// <summary>
    /// Animate the shutters in to full coverage of the screen.
    /// </summary>
    public void BeginShuttersIn(System.Action callback)
	{
		MoonBugHelper.Log("[UI] Shutters are closing", this.gameObject);

		SetActive(true);

		// Separate callback fields let a close and an open in flight each keep their own callback.
		m_Callback = callback;
		m_TweenGroupController.Reset();
		m_TweenGroupController.PlayTweenGroupForward(kShutterUpGroup, true);
	}

    /// <summary>
    /// Animate the shutters back to their normal location.
    /// </summary>
    public void BeginShuttersOut(System.Action callback = null)
	{
		MoonBugHelper.Log("[UI] Shutters are dis-closing", this.gameObject);

		SetActive(true);

		m_ShutterOutCallback = callback;
		m_TweenGroupController.Reset();
		m_TweenGroupController.PlayTweenGroupForward(kShutterShutDownGroup, true);
	}
        #endregion

        #region Event Handlers
        //Private Event Handlers
        private void OnShutterFinished(int playPosition, string groupName)
	{
		switch (groupName)
		{
			case kShutterUpGroup:
				if (m_Callback != null)
				{
					m_Callback();
				}
				break;
			case kShutterShutDownGroup:
				// Root is hidden only when the opening animation ends; after closing, the shutters
				// stay up until they are opened.
				SetActive(false);
				if (m_ShutterOutCallback != null)
				{
					m_ShutterOutCallback();
				}
				break;
		}
	}
	#endregion
	#region Private Functions
	/// <summary>
	/// Root visibility and the active flag are always changed together.
	/// </summary>
	private void SetActive(bool active)
	{
		m_Root.SetActive(active);
		ActivateTransition(active);
	}
	#endregion Private Functions
}
