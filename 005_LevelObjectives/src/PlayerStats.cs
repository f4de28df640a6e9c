/*
 * Holds the player's display name. It is loaded lazily from the User setting "PlayerName", falls
 * back to a localized default when that setting isn't found, and is written back whenever it
 * changes. After a Facebook login completes without error, the name becomes the Facebook username.
 */
using SelnoRelClient.Facebook.SignIn;
using UnityEngine;

public class PlayerStats : SingletonMonoBehaviour<PlayerStats>
{
	string _playerName;
	public string PlayerName{
		get{
			// The lookup runs only while the cached name is null or empty. A localized default is
			// cached but not written to the settings.
			if(string.IsNullOrEmpty(_playerName))
				if(!SingletonMonoBehaviour<User>.Instance.GetSetting("PlayerName", out _playerName))
					_playerName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PlayerNameDefault);
			return _playerName;
		} 
		set{
			// Only a changed value is stored, so setting the same name again writes nothing.
			if(value != _playerName){
				_playerName = value;
				SingletonMonoBehaviour<User>.Instance.SetSetting("PlayerName", value);
			}
		}
	}

	void Start(){
		FacebookLoginManager.Singleton.FacebookLoginComplete += OnFacebookLoginComplete;
	}

	void OnFacebookLoginComplete(ConnectFacebook request){
		if (request != null && request.selnorelError == null)
			PlayerName = FacebookLoginManager.Singleton.facebookUsername;
	}
}
