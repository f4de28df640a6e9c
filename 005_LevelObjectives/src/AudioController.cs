/*
 * Holds the sfx and music on/off flags, loaded lazily from User settings with on as the default,
 * writes changes back and applies them. Music is switched through the music controller, and sfx
 * through the global AudioListener volume.
 */
using UnityEngine;


public class AudioController : SingletonMonoBehaviour<AudioController> {
	private bool? _sfxModifier = null;
	
	public bool sfxEnabled
	{
		get {
			bool value;
			// The stored setting is read only once; after that the cached value is used.
			if(this._sfxModifier == null) {
				if(SingletonMonoBehaviour<User>.Instance.GetSetting("sfx", out value)) {
					this._sfxModifier = value;
				}
				else {
					this._sfxModifier = true; // Default on.
				}
			}
			
			return this._sfxModifier.Value;
		}
		set {
			// The setting is written and applied only when the value actually changes.
			if (this._sfxModifier != value || this._sfxModifier == null) 
			{
				this._sfxModifier = value;
				SingletonMonoBehaviour<User>.Instance.SetSetting("sfx", this._sfxModifier.Value);
				this._ApplySFX();
			}
		}
	}
	
	public bool sfxEnabledTemp {
		get {
			bool value;
			// This getter always reads the stored setting, so a temporary value set below does not
			// show here.
			if(SingletonMonoBehaviour<User>.Instance.GetSetting("sfx", out value)) {
				return value;
			}
			else
			{
				return true; // Default on.
			}
		}
		set {
			// Temporarily sets SFX without writing to user settings.
			this._sfxModifier = value;
			this._ApplySFX();
		}
	}
	
	private bool? _musicModifier = null;
	public bool musicEnabled
	{
		get {
			bool value;
			if(this._musicModifier == null) {
				if(SingletonMonoBehaviour<User>.Instance.GetSetting("music", out value)) {
					this._musicModifier = value;
				}
				else {
					this._musicModifier = true; // Default on.
				}
			}
			
			return this._musicModifier.Value;
		}
		set {
			if (this._musicModifier != value || this._musicModifier == null) 
			{
				this._musicModifier = value;
				SingletonMonoBehaviour<User>.Instance.SetSetting("music", this._musicModifier.Value);
				this._ApplyMusic();
			}
		}
	}	
	
	private void _ApplyMusic()
	{
		ValteriaMusicController.Instance.MusicOn = this.musicEnabled;
	}
	
	private void _ApplySFX()
	{
		// Reading sfxEnabled can load the stored setting if no value has been cached yet.
		bool isSFXOn = this.sfxEnabled;
		
		// AudioListener.volume is global; the music player's source ignores it, so music keeps to
		// its own setting.
		AudioListener.volume = isSFXOn ? 1:0;
	}
	
	public void Start()
	{
		// Registers a debug toggle for music that starts from the current value and calls back
		// into musicEnabled.
		MoonBug.AddToggle(-1, "Music", this.musicEnabled, this._CustomToggleCallback);

		this._ApplyMusic();
		this._ApplySFX();
	}

	private void _CustomToggleCallback(bool b)
	{
		this.musicEnabled = b;
	}
}
