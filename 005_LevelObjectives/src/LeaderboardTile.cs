/*
 * Fills one leaderboard row from a LeaderboardEntry: name, score, player or friend colours, and
 * avatar. The player's own entry with no display name shows the localised Me text. The avatar uses
 * the entry's Image when present; otherwise the picture is downloaded from ImageUrl on a
 * coroutine. The downloaded picture is copied into a texture that this tile owns and destroys in
 * OnDestroy.
 */
using System;
using System.Collections;
using SelnoRelClient.Leaderboards.Standard;
using UnityEngine;

public class LeaderboardTile : MonoBehaviour
{
	[SerializeField]
	[Header("-General-")]
	private UILabel m_LabelName;

	[SerializeField]
	private UILabel m_LabelScore;

	[SerializeField]
	private UITexture m_TextureAvatar;

	[SerializeField]
	private UISprite m_BackgroundSprite;

	[SerializeField]
	private UISprite m_BorderSprite;

	[SerializeField]
	private ColourData m_PlayerColourData;

	[SerializeField]
	private ColourData m_FriendColourData;

	private Texture2D m_tracedTickablesTexture2D;

	private static Texture2D s_Temp;

	/// <summary>
	/// A null handler falls back to this tile. When the entry has no Image and the handler's object
	/// is inactive in the hierarchy, no download starts and the avatar texture is left as it was.
	/// </summary>
	protected virtual void Init(LeaderboardEntry p_entry, MonoBehaviour p_coroutineHandler = null)
	{
		if (p_coroutineHandler == null)
		{
			p_coroutineHandler = this;
		}
		bool bMe = p_entry.IsMe;
		if (string.IsNullOrEmpty(p_entry.User.DisplayName) && bMe)
		{
			m_LabelName.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Me);
		}
		else
		{
			m_LabelName.text = p_entry.User.DisplayName;
		}
		m_LabelScore.text = p_entry.Score.ToString();
		m_BackgroundSprite.color = ((!bMe) ? m_FriendColourData.BgColor : m_PlayerColourData.BgColor);
		if (m_BorderSprite != null)
		{
			m_BorderSprite.color = ((!bMe) ? m_FriendColourData.FgColor : m_PlayerColourData.FgColor);
		}
		if (p_entry.Image != null)
		{
			m_TextureAvatar.mainTexture = p_entry.Image;
		}
		else if (p_coroutineHandler.gameObject.activeInHierarchy)
		{
			p_coroutineHandler.StartCoroutine(LoadSocialNetworkProfilePictureAsync(p_entry.User.ImageUrl, m_TextureAvatar, p_entry.User.DisplayName));
		}
	}

	/// <summary>
	/// Does nothing for a null URL. On success the image goes into a new RGB565 texture without
	/// mipmaps that this tile owns; on error it only logs. The request is disposed in both cases.
	/// </summary>
	public IEnumerator LoadSocialNetworkProfilePictureAsync(string sProfilePictureURL, UITexture target, string sNameNoSpaces)
	{
		if (sProfilePictureURL != null)
		{
			WWW www = new WWW(sProfilePictureURL);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				MoonBug.Log("FAILED to load profile image:: " + sProfilePictureURL + ": " + www.error);
			}
			else
			{
				// The non-readable copy is used only to size the owned texture and is destroyed
				// once the image has been loaded into it.
				s_Temp = www.textureNonReadable;
				s_Temp.name = "RawTextureBase_" + sNameNoSpaces;
				m_tracedTickablesTexture2D = new Texture2D(s_Temp.width, s_Temp.height, TextureFormat.RGB565, false);
				m_tracedTickablesTexture2D.name = "RawTextureImporter_" + sNameNoSpaces;
				www.LoadImageIntoTexture(m_tracedTickablesTexture2D);
				target.mainTexture = m_tracedTickablesTexture2D;
				UnityEngine.Object.DestroyImmediate(s_Temp);
			}
			www.Dispose();
		}
	}

	/// <summary>
	/// Releases the owned avatar texture and stops any download still running on this tile.
	/// </summary>
	public void OnDestroy()
	{
		MoonBug.LogWarning("Destroying LEADERBOARD TILE");
		m_TextureAvatar.mainTexture = null;
		UnityEngine.Object.DestroyImmediate(m_tracedTickablesTexture2D);
		m_tracedTickablesTexture2D = null;
		StopAllCoroutines();
	}
}
