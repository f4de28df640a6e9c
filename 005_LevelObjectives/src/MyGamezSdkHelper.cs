using UnityEngine;

public class MyGamezSDKHelper : SingletonMonoBehaviour<MyGamezSDKHelper>
{
	// Audio Settings Override for iOS
	public enum eAudioSetting { Off, On, GameSettings, Unknown};

	// Operator Types
	public class Operators
	{
		public const string None = "None";
		public const string Evaluation = "Evaluation";
		public const string ChinaMobile = "ChinaMobile";
		public const string ChinaTelecom = "ChinaTelecom";
		public const string ChinaUnicom = "ChinaUnicom";
	}

	[SerializeField]
	private bool debugAudioOverrideEnabled = false;
	[SerializeField]
	private eAudioSetting debugAudioOverride = eAudioSetting.GameSettings;
	private eAudioSetting audioSetting = eAudioSetting.Unknown;

	[Header("-Testing-")]
	public string debugOperator = null;

	#region Getters/Setters

	public eAudioSetting AudioSetting
	{
		get
		{
			// The first read resolves Unknown to GameSettings, so callers never see Unknown.
			if (audioSetting == eAudioSetting.Unknown)
			{
				AudioSetting = eAudioSetting.GameSettings;
			}

			return audioSetting;
		}

		set { audioSetting = value; }
	}

	#endregion

	#region Public Methods

	// Used for determing the operators that is available. 
	//
	// NOTE: Added this as a way to check for operator without reaching through the other methods.
	public string GetOperator()
	{
		// Always returns ChinaMobile; debugOperator is not consulted.
		return Operators.ChinaMobile;
	}

	public void OnApplicationPause(bool isEnabled)
	{

	}

	public void OnApplicationQuit()
	{
	
	}

	#endregion
}
