using UnityEngine;

/// <summary>
/// UI logic for the on screen manual tutorial.
/// </summary>
public class UIManualGuide : MonoBehaviour
{
	#region Inspector Variables
	[SerializeField] private AnimationCurve m_TutorialManualTimeScale;
    #endregion

	#region Public Variables
	public bool trickTypeIsNull;
    public TrickData.TrickType TrickType;
    public TweenRotation m_RotateRight;
    #endregion public variables

    #region Private variables
    BalanceControl m_BalanceControl;
	#endregion
	#region Unity Functions

	/// <summary>
	/// Awake
	/// </summary>
	private void Awake()
	{
		// Needs at least one BalanceControl under the HUD page, including inactive ones, or
		// indexing [0] throws.
		m_BalanceControl = UISingletonScreen<HUDEndlessPage>.Instance.GetComponentsInChildren<BalanceControl>(true)[0];
	}

	void OnEnable()
	{
		m_RotateRight.enabled = true;
	}


	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		float val = m_BalanceControl.Value;
		// Maps balance from -1..1 to a tween factor of 0..1, e.g. -1 gives 0, 0 gives 0.5, 1 gives
		// 1.
		m_RotateRight.tweenFactor = val * 0.5f + 0.5f;

		// slow down time towards the center 
		Time.timeScale = Mathf.Clamp01(1.0f - Mathf.Abs(val * 0.8f));

		// kill the tutorial when the trick has been completed
		if (SingletonMonoBehaviour<PlayerController>.Instance.OnGround == false || SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick == null || SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData == null || SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData.Type != TrickData.TrickType.Manual)
		{
			// disable the manual tutorial
			KillManualTutorial();
		}
	}

	private void KillManualTutorial()
	{
		// Time scale is global, so it must be restored before the tutorial hides itself.
		Time.timeScale = 1.0f;

		m_RotateRight.enabled = false;

		// Hides the parent object, so Update stops and the slowed time scale is not set again.
		this.transform.parent.gameObject.SetActive(false);
	}
	#endregion
}
