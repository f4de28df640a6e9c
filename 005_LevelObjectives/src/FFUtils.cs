using System.Globalization;
using UnityEngine;

/// <summary>
/// Device and engine helpers.
/// </summary>
public static class FFUtils
{
	/// <summary>
	/// The work a loading coroutine does before it yields: one frame at 30 frames a second.
	/// </summary>
	private const float kDefaultYieldTime = 1f / 30f;

	/// <summary>
	/// A new timer on every call, starting now.
	/// </summary>
	public static YieldTimer DefaultYieldTimer
	{
		get { return new YieldTimer(kDefaultYieldTime); }
	}

	/// <summary>
	/// The device language as a three-letter ISO 639-2 code, e.g. "fra" for French; empty when the
	/// language has no such code.
	/// </summary>
	public static string GetLanguageCode()
	{
		string language = Application.systemLanguage.ToString();
		foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
		{
			if (culture.EnglishName == language)
			{
				return culture.ThreeLetterISOLanguageName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Reads the render texture's pixels into a new texture of the same size.
	/// </summary>
	public static Texture2D RenderTextureToTexture2D(RenderTexture renderTexture)
	{
		RenderTexture previous = RenderTexture.active;
		RenderTexture.active = renderTexture;
		Texture2D texture = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
		texture.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
		texture.Apply();
		RenderTexture.active = previous;
		return texture;
	}
}
