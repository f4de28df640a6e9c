/*
 * Turns time spans into localised "how long ago" text, runs a single music controller that can
 * play an ambient track instead of the requested music while music is switched off, and starts
 * four configuration caches and hands them to an update job. It also converts and blends colours
 * as hue, saturation and brightness, and reads typed values from the global configuration's
 * key/value map. The date helpers and the music controller get their text and theme data from game
 * singletons. ValteriaStaticCacheMgr.Initialise gives each config singleton its own cache and must
 * run before UpdateCache, which passes the same four managers to the job.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ValteriaDateTime_Epoch
{
	/// <summary>
	/// Measures b minus a. Spans under a day are given in minutes or hours, rounded down, and
	/// longer spans in days or in weeks rounded up. Spans that are negative by a day or more, or
	/// that are 31 days or longer, give null. For example, 3000 seconds gives the Minutes text with
	/// 50, and 10 days gives ceil(10/7) = 2 with the Weeks text.
	/// </summary>
	public static string GetPrettyDateDuration(this DateTime a, DateTime b)
	{
		TimeSpan timeSpan = b.Subtract(a);
		// The cast truncates toward zero. A span that is negative by less than a day becomes 0
		// days with a negative second count, so it takes the less-than-a-minute branch.
		int days = (int)timeSpan.TotalDays;
		int seconds = (int)timeSpan.TotalSeconds;
		if (days < 0 || days >= 31)
		{
			return null;
		}
		if (days == 0)
		{
			if (seconds < 60)
			{
				return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_LessThanAMinute);
			}
			if (seconds < 120)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Minute), 1);
			}
			if (seconds < 3600)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Minutes), Math.Floor((double)seconds / 60.0));
			}
			if (seconds < 7200)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hour), 1);
			}
			if (seconds < 86400)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hours), Math.Floor((double)seconds / 3600.0));
			}
		}
		if (days == 1)
		{
			return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Day), 1);
		}
		if (days < 7)
		{
			return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Days), days);
		}
		if (days < 31)
		{
			// Exactly 7 days gives 1 and uses the singular Week text. From 8 days upward it rounds
			// up, so 8 days reports 2 weeks.
			int weeks = Mathf.CeilToInt((float)days / 7f);
			if (weeks == 1)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Week), weeks);
			}
			return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Weeks), weeks);
		}
		return null;
	}

	/// <summary>
	/// Compares calendar dates only, so the time of day is ignored. 0 days gives Today, 1 gives
	/// Yesterday, and under 14 days gives a weekday name.
	/// </summary>
	public static string DayOrDate(this DateTime a)
	{
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = now.Date.Subtract(a.Date);
		// A future date gives a negative count. That is under 14 but neither 0 nor 1, so it shows
		// as a weekday in the Last_Week format.
		int daysAgo = (int)timeSpan.TotalDays;
		if (daysAgo < 14)
		{
			string format = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Last_Week);
			// From 2 to 7 days back the Last_Week format is used, and from 8 to 13 the Last_Day
			// format. Either one is filled with the localised weekday name, looked up by the
			// DayOfWeek_ key of the DayOfWeek enum name.
			if (daysAgo > 7)
			{
				format = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Last_Day);
			}
			if (daysAgo == 0)
			{
				return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Today);
			}
			if (daysAgo == 1)
			{
				return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Yesterday);
			}
			return string.Format(format, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation("DayOfWeek_" + a.DayOfWeek));
		}
		// From 14 days back the date is written out. In a .NET custom format the "/" becomes the
		// current culture's date separator.
		return a.ToString("dd/MM/yyyy");
	}

	/// <summary>
	/// Uses the same thresholds as GetPrettyDateDuration, but measures from a to the current local
	/// time and uses the "ago"-style texts. For example, 15 days gives ceiling(15/7) = 3 weeks ago.
	/// </summary>
	public static string GetPrettyDate(this DateTime a)
	{
		DateTime now = DateTime.Now;
		TimeSpan timeSpan = now.Subtract(a);
		int days = (int)timeSpan.TotalDays;
		int seconds = (int)timeSpan.TotalSeconds;
		if (days < 0 || days >= 31)
		{
			return null;
		}
		if (days == 0)
		{
			if (seconds < 60)
			{
				return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_JustNow);
			}
			if (seconds < 120)
			{
				return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_1Minute);
			}
			if (seconds < 3600)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_XMinutes), Math.Floor((double)seconds / 60.0));
			}
			if (seconds < 7200)
			{
				return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_1Hour);
			}
			if (seconds < 86400)
			{
				return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_XHours), Math.Floor((double)seconds / 3600.0));
			}
		}
		if (days == 1)
		{
			return SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_Yesterday);
		}
		if (days < 7)
		{
			return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_DaysAgo), days);
		}
		if (days < 31)
		{
			return string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.PrettyDate_WeeksAgo), Math.Ceiling((double)days / 7.0));
		}
		return null;
	}
}
/// <summary>
/// Keeps one live instance. It replaces a requested track with a themed ambient clip while music is
/// off and replays the request when music is switched on or off.
/// </summary>
public class ValteriaMusicController : FFMusicControllerBase
{
	private static ValteriaMusicController s_Instance;

	[Header("Ambient Fallback")]
	[SerializeField]
	private bool m_AllowAmbientFallback;

	[SerializeField]
	private Music m_DefaultAmbient;

	[SerializeField]
	private bool m_LogState;

	private string m_RequestedMusic;

	public static ValteriaMusicController Instance
	{
		get
		{
			return s_Instance;
		}
	}

	private static void SetInstance(ValteriaMusicController instance)
	{
		s_Instance = instance;
	}

	public override void Awake()
	{
		// Only the first instance registers itself and runs the base Awake. Any later copy
		// destroys its whole GameObject, so nothing else should be put on that object.
		if (Instance == null)
		{
			SetInstance(this);
			base.Awake();
		}
		else if (Instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public override void Update()
	{
		base.Update();
		// m_LogState works as a one-shot switch set in the Inspector. LogState clears it, so the
		// state is logged once each time it is ticked.
		if (m_LogState)
		{
			LogState();
		}
	}

	private void LogState()
	{
		m_LogState = false;
		Debug.Log("Paused (" + Paused);
		Debug.Log("IsPlaying (" + IsPlaying);
		Debug.Log("MusicOn(" + MusicOn);
		// Despite its label, this line prints the clip that is playing now.
		Debug.Log("Default Ambient(" + ((base.Current == null) ? "NULL" : base.Current.m_Clip.name));
	}

	public override void Play(string music, bool loop = false)
	{
		Debug.Log("Request Play(" + music);
		// The request is stored even when the fallback plays instead, so _OnMusicEnabledChanged
		// can send it through again later.
		m_RequestedMusic = music;
		// The fallback needs three things: music off, a current track node, and fallback allowed.
		// The ambient clip comes from the node's theme pool when that pool has a "DefaultAmbient"
		// sound, and otherwise from the serialised default. It never loops, and the loop argument
		// is dropped.
		if (!MusicOn && SingletonMonoBehaviour<GameController>.Instance.TrackController.TrackBuilder.currentNode != null && m_AllowAmbientFallback)
		{
			AudioPoolClip defaultClip = m_DefaultAmbient.Audio;
			FFPooledAudio.FFAudioPool musicPool = ResourceMan.ResMan.Instance.LoadObjectWithContext<FFPooledAudio.FFAudioPool>(SingletonMonoBehaviour<GameController>.Instance.TrackController.TrackBuilder.currentNode.themeContext, "FFAudioPool_Music");
			if (musicPool != null && musicPool.ContainsSound("DefaultAmbient"))
			{
				defaultClip = musicPool["DefaultAmbient"].GetClip();
			}
			base.Play(defaultClip, false);
		}
		else
		{
			base.Play(music, loop);
		}
	}

	protected override void _OnMusicEnabledChanged(bool a)
	{
		if (!string.IsNullOrEmpty(m_RequestedMusic))
		{
			// Play can change the pause state, so it is saved here and put back after the replay.
			// The replay passes loop as false, whatever the first request used.
			bool paused = Paused;
			Play(m_RequestedMusic, false);
			Paused = paused;
		}
		base._OnMusicEnabledChanged(a);
	}
}
public class ValteriaStaticCacheMgr : SingletonMonoBehaviour<ValteriaStaticCacheMgr>
{
	protected StaticConfigurationStaticDataCache m_StaticCache;

	protected GenericConfigurationStaticDataCache m_GenericCache;

	protected StoreDataCache m_StoreCache;

	protected HybridServerAssetsStaticData m_HybridCache;

	private List<IValteriaStaticCacheMgr> m_CacheManagers;

	public event Action OnCacheUpdated;

	/// <summary>
	/// Creates the four caches and hands each one to its config singleton, in a fixed order. If one
	/// throws, the exception is logged and the rest of that block is skipped.
	/// </summary>
	public void Initialise()
	{
		m_StaticCache = new StaticConfigurationStaticDataCache();
		m_GenericCache = new GenericConfigurationStaticDataCache();
		m_StoreCache = new StoreDataCache();
		m_HybridCache = new HybridServerAssetsStaticData();
		try
		{
			SingletonMonoBehaviour<HTR2StaticConfig>.Instance.Initialise(m_StaticCache);
			SingletonMonoBehaviour<HTR2GlobalConfig>.Instance.Initialise(m_GenericCache);
			SingletonMonoBehaviour<StoreDataCacheMgr>.Instance.Initialise(m_StoreCache);
			SingletonMonoBehaviour<HybridServerAssetsStaticDataMgr>.Instance.Initialise(m_HybridCache);
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
		// The list is built after the try block, so all four managers are listed even if one of
		// them failed to initialise.
		m_CacheManagers = new List<IValteriaStaticCacheMgr>();
		m_CacheManagers.Add(SingletonMonoBehaviour<HTR2StaticConfig>.Instance);
		m_CacheManagers.Add(SingletonMonoBehaviour<HTR2GlobalConfig>.Instance);
		m_CacheManagers.Add(SingletonMonoBehaviour<StoreDataCacheMgr>.Instance);
		m_CacheManagers.Add(SingletonMonoBehaviour<HybridServerAssetsStaticDataMgr>.Instance);
	}

	/// <summary>
	/// Builds the job from the list made in Initialise, so Initialise must run first. The callback
	/// passed in is handed straight to the job.
	/// </summary>
	public void UpdateCache(UpdateCacheJob.Complete a)
	{
		new UpdateCacheJob(m_CacheManagers, a);
	}
}
/// <summary>
/// Holds hue as a fraction of a full turn (0 to 1), plus saturation, brightness and alpha as
/// separate floats.
/// </summary>
[Serializable]
public struct HSBColor
{
	public float h;

	public float s;

	public float b;

	public float a;

	public HSBColor(float h, float s, float b, float a)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	/// <summary>
	/// Converts the colour but replaces its alpha with the value given.
	/// </summary>
	public HSBColor(Color col, float alpha)
	{
		HSBColor converted = FromColor(col);
		h = converted.h;
		s = converted.s;
		b = converted.b;
		a = alpha;
	}

	/// <summary>
	/// Alpha defaults to fully opaque.
	/// </summary>
	public HSBColor(float h, float s, float b)
	{
		this.h = h;
		this.s = s;
		this.b = b;
		a = 1f;
	}

	public HSBColor(Color col)
	{
		HSBColor converted = FromColor(col);
		h = converted.h;
		s = converted.s;
		b = converted.b;
		a = converted.a;
	}

	/// <summary>
	/// Brightness is the largest channel and saturation is chroma divided by it. Pure black returns
	/// zero hue and saturation. For example, (0.4, 1, 0.84) has chroma 0.6 and hue
	/// (0.84-0.4)/0.6*60+120 = 164°, which gives h ≈ 0.456, s = 0.6 and b = 1.
	/// </summary>
	public static HSBColor FromColor(Color color)
	{
		float r = color.r;
		float g = color.g;
		float b = color.b;
		float max = Mathf.Max(r, Mathf.Max(g, b));
		if (max <= 0f)
		{
			return new HSBColor(0f, 0f, 0f, color.a);
		}
		float min = Mathf.Min(r, Mathf.Min(g, b));
		float chroma = max - min;
		float h;
		if (max > min)
		{
			if (g == max)
			{
				h = (b - r) / chroma * 60f + 120f;
			}
			else if (b == max)
			{
				h = (r - g) / chroma * 60f + 240f;
			}
			else if (b > g)
			{
				h = (g - b) / chroma * 60f + 360f;
			}
			else
			{
				h = (g - b) / chroma * 60f;
			}
			if (h < 0f)
			{
				h += 360f;
			}
		}
		else
		{
			h = 0f;
		}
		// Multiplying by 1/360 turns degrees into the 0–1 hue range that the struct stores.
		h *= 0.0027777778f;
		return new HSBColor(h, chroma / max * 1f, max, color.a);
	}

	public static Color ToColor(HSBColor hsbColor)
	{
		float red = hsbColor.b;
		float green = hsbColor.b;
		float blue = hsbColor.b;
		// Zero saturation gives a grey whose three channels all equal the brightness.
		if (hsbColor.s != 0f)
		{
			float maxChannel = hsbColor.b;
			// chroma is the range and minChannel the smallest channel. For example, b=1 and s=0.5 give
			// channels that range from 0.5 to 1.
			float chroma = hsbColor.b * hsbColor.s;
			float minChannel = hsbColor.b - chroma;
			float hueDegrees = hsbColor.h * 360f;
			// Each 60° sector fixes one channel at the maximum and one at the minimum and
			// interpolates the third. For example, h = 164° with b = 1 and s = 0.6 gives blue =
			// 44*0.6/60+0.4 = 0.84, which reverses the FromColor example.
			if (hueDegrees < 60f)
			{
				red = maxChannel;
				green = hueDegrees * chroma / 60f + minChannel;
				blue = minChannel;
			}
			else if (hueDegrees < 120f)
			{
				red = 0f - (hueDegrees - 120f) * chroma / 60f + minChannel;
				green = maxChannel;
				blue = minChannel;
			}
			else if (hueDegrees < 180f)
			{
				red = minChannel;
				green = maxChannel;
				blue = (hueDegrees - 120f) * chroma / 60f + minChannel;
			}
			else if (hueDegrees < 240f)
			{
				red = minChannel;
				green = 0f - (hueDegrees - 240f) * chroma / 60f + minChannel;
				blue = maxChannel;
			}
			else if (hueDegrees < 300f)
			{
				red = (hueDegrees - 240f) * chroma / 60f + minChannel;
				green = minChannel;
				blue = maxChannel;
			}
			else if (hueDegrees <= 360f)
			{
				red = maxChannel;
				green = minChannel;
				blue = 0f - (hueDegrees - 360f) * chroma / 60f + minChannel;
			}
			else
			{
				red = 0f;
				green = 0f;
				blue = 0f;
			}
		}
		// Clamping keeps every channel between 0 and 1 when brightness, saturation or hue are out
		// of range.
		return new Color(Mathf.Clamp01(red), Mathf.Clamp01(green), Mathf.Clamp01(blue), hsbColor.a);
	}

	public Color ToColor()
	{
		return ToColor(this);
	}

	public override string ToString()
	{
		return "H:" + h + " S:" + s + " B:" + b;
	}

	/// <summary>
	/// When one end is black, it takes hue and saturation from the other end. When one end is grey,
	/// it takes only the hue from the other end. Otherwise the hue moves the short way round the
	/// circle, so 324° to 36° at t = 0.25 gives 342°, or h = 0.95.
	/// </summary>
	public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
	{
		float hue;
		float saturation;
		if (a.b == 0f)
		{
			hue = b.h;
			saturation = b.s;
		}
		else if (b.b == 0f)
		{
			hue = a.h;
			saturation = a.s;
		}
		else
		{
			if (a.s == 0f)
			{
				hue = b.h;
			}
			else if (b.s == 0f)
			{
				hue = a.h;
			}
			else
			{
				float hueDegrees = Mathf.LerpAngle(a.h * 360f, b.h * 360f, t);
				// Folds the result of LerpAngle back into the 0–360 range before it is scaled to
				// 0–1.
				while (hueDegrees < 0f)
				{
					hueDegrees += 360f;
				}
				while (hueDegrees > 360f)
				{
					hueDegrees -= 360f;
				}
				hue = hueDegrees / 360f;
			}
			saturation = Mathf.Lerp(a.s, b.s, t);
		}
		return new HSBColor(hue, saturation, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
	}

	/// <summary>
	/// Logs conversions of several fixed colours, plus one round trip, so they can be checked by
	/// eye.
	/// </summary>
	public static void Test()
	{
		HSBColor sample = new HSBColor(Color.red);
		Debug.Log("red: " + sample);
		sample = new HSBColor(Color.green);
		Debug.Log("green: " + sample);
		sample = new HSBColor(Color.blue);
		Debug.Log("blue: " + sample);
		sample = new HSBColor(Color.grey);
		Debug.Log("grey: " + sample);
		sample = new HSBColor(Color.white);
		Debug.Log("white: " + sample);
		sample = new HSBColor(new Color(0.4f, 1f, 0.84f, 1f));
		Debug.Log("" + sample);
		Debug.Log("" + ToColor(new HSBColor(new Color(0.643137f, 0.32156864f, 84f / 255f))));
	}
}
/// <summary>
/// Reads typed settings from the base configuration map, some of them from nested maps under
/// "MessageManagement", "AppStoreLink" and "TicketController". Missing keys give the caller's
/// default or null.
/// </summary>
public class HTR2GlobalConfig : SelnoRelGlobalConfig<HTR2GlobalConfig>, IValteriaStaticCacheMgr
{
	public Dictionary<string, object> MessageManagementData
	{
		get
		{
			if (base.ConfigKeyValues != null && base.ConfigKeyValues.ContainsKey("MessageManagement"))
			{
				// Gives null when the value is not a string-keyed object dictionary, and also when
				// the key is missing.
				return base.ConfigKeyValues["MessageManagement"] as Dictionary<string, object>;
			}
			Debug.Log("Can't find Messgae Management key!");
			return null;
		}
	}

	public string AppStoreAddress(string key)
	{
		if (base.ConfigKeyValues != null && base.ConfigKeyValues.ContainsKey("AppStoreLink"))
		{
			Dictionary<string, object> appStoreLinks = base.ConfigKeyValues["AppStoreLink"] as Dictionary<string, object>;
			if (appStoreLinks.ContainsKey(key))
			{
				return (string)appStoreLinks[key];
			}
		}
		return null;
	}

	public int MinutesToGift(int defaultValue = 30)
	{
		return GetTicketControllerValue("MinutesToGift", defaultValue);
	}

	public int TicketsToGiftTime(int defaultValue = 1)
	{
		return GetTicketControllerValue("TicketsToGiftTime", defaultValue);
	}

	public int TicketsToGiftAd(int defaultValue = 1)
	{
		return GetTicketControllerValue("TicketsToGiftAd", defaultValue);
	}

	public int MaxTickets(int defaultValue = 5)
	{
		return GetTicketControllerValue("MaxTickets", defaultValue);
	}

	public int InitialTickets(int defaultValue)
	{
		return GetTicketControllerValue("InitialTickets", defaultValue);
	}

	public int GetTicketControllerValue(string key, int defaultValue)
	{
		if (base.ConfigKeyValues != null && base.ConfigKeyValues.ContainsKey("TicketController"))
		{
			// If the nested value is not a dictionary, the cast gives null and FetchInt returns
			// the default.
			Dictionary<string, object> ticketController = base.ConfigKeyValues["TicketController"] as Dictionary<string, object>;
			return FetchInt(ticketController, key, defaultValue);
		}
		return defaultValue;
	}

	private bool FetchBool(string key, bool defaultValue)
	{
		return FetchBool(base.ConfigKeyValues, key, defaultValue);
	}

	private int FetchInt(string key, int defaultValue)
	{
		return FetchInt(base.ConfigKeyValues, key, defaultValue);
	}

	private float FetchFloat(string key, float defaultValue)
	{
		return FetchFloat(base.ConfigKeyValues, key, defaultValue);
	}

	public string FetchString(string key, string defaultValue)
	{
		return FetchString(base.ConfigKeyValues, key, defaultValue);
	}

	private bool FetchBool(Dictionary<string, object> configKeyValues, string key, bool defaultValue)
	{
		if (configKeyValues != null && configKeyValues.ContainsKey(key))
		{
			object rawValue = configKeyValues[key];
			// The value is parsed from its text form. "true" and "false" are accepted in any
			// letter case, and any other text throws FormatException.
			string value = rawValue.ToString();
			bool result = bool.Parse(value);
			return result;
		}
		return defaultValue;
	}

	public static float FetchFloat(Dictionary<string, object> ConfigKeyValues, string key, float defaultValue)
	{
		if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey(key))
		{
			object value = ConfigKeyValues[key];
			// Accepts any numeric type and numeric strings, read with the current culture.
			float result = (float)Convert.ToDouble(value);
			return result;
		}
		return defaultValue;
	}

	public static int FetchInt(Dictionary<string, object> ConfigKeyValues, string key, int defaultValue)
	{
		if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey(key))
		{
			object value = ConfigKeyValues[key];
			// Unboxing only works when the value is a boxed long, and any other boxed type throws
			// InvalidCastException. In the default unchecked context, values outside the int range
			// keep only their low 32 bits.
			int result = (int)(long)value;
			return result;
		}
		return defaultValue;
	}

	public static string FetchString(Dictionary<string, object> ConfigKeyValues, string key, string defaultValue)
	{
		if (ConfigKeyValues != null && ConfigKeyValues.ContainsKey(key))
		{
			object value = ConfigKeyValues[key];
			// A value that is not a string throws InvalidCastException.
			return (string)value;
		}
		return defaultValue;
	}

	/// <summary>
	/// These explicit interface members let ValteriaStaticCacheMgr handle this config through
	/// IValteriaStaticCacheMgr, and each one forwards to the base class.
	/// </summary>
	SelnoRelClient.StaticDataAPI.StaticDataCache.StaticDataCache IValteriaStaticCacheMgr.StaticDataCache
	{
		get
		{
			return base.StaticDataCache;
		}
	}

	void IValteriaStaticCacheMgr.Initialise(SelnoRelClient.StaticDataAPI.StaticDataCache.StaticDataCache cache)
	{
		Initialise(cache);
	}

	void IValteriaStaticCacheMgr.CacheUpdated()
	{
		CacheUpdated();
	}
}
/// <summary>
/// Adapts the static config to IValteriaStaticCacheMgr in the same way, forwarding the cache,
/// initialisation and update notice to the base class.
/// </summary>
public class HTR2StaticConfig : SelnoRelStaticConfig<HTR2StaticConfig>, IValteriaStaticCacheMgr
{
	SelnoRelClient.StaticDataAPI.StaticDataCache.StaticDataCache IValteriaStaticCacheMgr.StaticDataCache
	{
		get
		{
			return base.StaticDataCache;
		}
	}

	void IValteriaStaticCacheMgr.Initialise(SelnoRelClient.StaticDataAPI.StaticDataCache.StaticDataCache cache)
	{
		Initialise(cache);
	}

	void IValteriaStaticCacheMgr.CacheUpdated()
	{
		CacheUpdated();
	}
}
