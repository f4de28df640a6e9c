/*
 * Loading screen with a progress bar, a localised hint label and a background kept sized to cover
 * the panel. While loading, the loading text is visible. ShowContinueButton swaps the loading text
 * for a continue button and stores a callback. Pressing the button runs that callback once. Hiding
 * the screen restores the loading text and drops any callback still waiting.
 */
using System;
using UnityEngine;

public class LoadingScreen : UISingletonScreen<LoadingScreen>
{
	[SerializeField]
	[Header("-Setup-")]
	private UISlider progressBar;

	[SerializeField]
	private int _backgroundWidth;
	[SerializeField]
	private int _backgroundHeight;

	[SerializeField]
	private UITexture _background;

	[SerializeField]
	private UILabel m_LoadHintText;

	[UILocalisation]
	[SerializeField]
	private string[] hintIdentifiers;

	[Multiline]
	[Header("-Internal-")]
	public string bindedHint = string.Empty;

	private UIPanel panel;

	[Header("Continue Button")]
	[SerializeField]
	private GameObject m_LoadingTextRoot;

	[SerializeField]
	private GameObject m_ContinueButtonRoot;

	private Action m_ContinueButtonCallback;

	protected override string m_ScreenName { get { return this.name; } }

	public string TipText
	{
		set
		{
			// The label is cleared first, so an empty or unknown key leaves no hint visible.
			m_LoadHintText.text = string.Empty;

			if (!string.IsNullOrEmpty(value))
			{
				if (SingletonMonoBehaviour<LocalisationManager>.Instance.HasLocalisation(value))
				{
					m_LoadHintText.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(value);
				}
				else
				{
					Debug.LogError("Unknown Loading TIP: " + value);
				}
			}
		}
	}

	public override void Start()
	{
		base.Start();

		panel = GetComponentInChildren<UIPanel>();

		m_ContinueButtonRoot.SetActive(false);
		m_LoadingTextRoot.SetActive(true);
	}

	public override void HideMenu()
	{
		base.HideMenu();

		m_ContinueButtonRoot.SetActive(false);
		m_ContinueButtonCallback = null;
		m_LoadingTextRoot.SetActive(true);
	}

	protected override void BackButton()
	{
#pragma warning disable
		MoonBug.Log("Back didn't work on loading screen.", Application.isEditor);
#pragma warning restore
	}

	public void ResetLoadingProgress()
	{
		progressBar.value = 0;
	}


	public void OnContinuePressed()
	{
		if (m_ContinueButtonCallback != null)
		{
			m_ContinueButtonCallback.Invoke();
			// The callback is cleared after it runs, so repeated presses fire it only once per
			// ShowContinueButton.
			m_ContinueButtonCallback = null;
		}
	}

	public void ShowContinueButton(Action onContinueCallback)
	{
		m_ContinueButtonCallback = onContinueCallback;
		m_ContinueButtonRoot.SetActive(true);
		m_LoadingTextRoot.SetActive(false);
	}

	public void SetLoadingProgress(float progress)
	{
		// Both checks only log; the value is written anyway, including values that go backwards or
		// exceed 1.
		if (progress < progressBar.value)
		{
			DebugUtil.LogError("The progress bar goes backwards, this means there will be no change in the progress bars value. Old Value: " + progressBar.value + " New Value " + progress, null);
		}
		if (progress > 1)
		{
			DebugUtil.LogError("Progress Greater than 100%. Old Value: " + progressBar.value + " New Value " + progress, null);
		}
		progressBar.value = progress;
	}

	public override void ShowMenu()
	{
		base.ShowMenu();
		TipText = string.Empty;
	}

	void Update()
	{
		if (!IsScreenActive) return;
		Vector2 size = panel.GetWindowSize();
		// The background is padded by 10 on each axis past the window size.
		float height = size.y + 10;
		float width = panel.GetWindowSize().x + 10;

		if (_backgroundHeight == _backgroundWidth)
		{
			// A square background takes the larger of the two padded sides, so it covers the whole
			// window.
			_background.width = _background.height = (int)Mathf.Max(height, width);
		}
		else
		{
			// This branch keeps the background's aspect ratio while making it cover the panel.
			// With a 2048×1024 background and a 1000×600 window, width is 1010, height is 610 and
			// aspect is 2. That first gives 2020×1010, which is too wide. The width-led branch
			// then gives 1010×505. Since 505 is below 610, it grows to 1220×610.
			float aspect = (float)_backgroundWidth / (float)_backgroundHeight;
			int screenAspectWidth = (int)(width * aspect);
			int screenAspectHeight = (int)(screenAspectWidth / aspect);

			if (screenAspectWidth > width || screenAspectHeight > height)
			{
				if (screenAspectWidth > screenAspectHeight)
				{
					screenAspectWidth = (int)width;
					screenAspectHeight = (int)(screenAspectWidth / aspect);
					if (screenAspectHeight < height)
					{
						screenAspectHeight = (int)height;
						screenAspectWidth = (int)(screenAspectHeight * aspect);
					}
				}
				else
				{
					screenAspectHeight = (int)height;
					screenAspectWidth = (int)(screenAspectHeight * aspect);
				}
			}
			_background.height = screenAspectHeight;
			_background.width = screenAspectWidth;
		}
	}
}
