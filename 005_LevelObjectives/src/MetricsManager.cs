/*
 * Sets up analytics when the object wakes: it starts the BrivaRo metrics manager in verbose mode,
 * registers a Flurry module and a Unity module, each with a list of allowed categories, enables
 * Firebase analytics once its dependencies resolve, and waits in a coroutine for the Facebook
 * login manager before asking for a deferred deep link. The static helpers send events through
 * BrivaRo's LogEvent with a category string. Flurry is given three of the category constants and
 * Unity only CAT_FLURRY_AND_UNITY.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using BrivaRo.Metrics;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using Facebook.Unity;


//Implements BrivaRo.Metrics methods to hook into our own system

public class MetricsManager : SingletonMonoBehaviour<MetricsManager>
{
	/// <summary>
	/// Category names that are matched against the lists each module is given in InitFlurry and
	/// InitUnity.
	/// </summary>
	public const string CAT_FLURRY_GOOGLE_MIRROR = "FlurryGoogleMirror";
	public const string CAT_FLURRY_ONLY = "FlurryOnly";
	public const string CAT_FLURRY_AND_UNITY = "FlurryAndUnity";
	public const string CAT_IAP = "IAP";

	[Tooltip("Pauses editor when a metric is logged so it can be evaluated")]
	[SerializeField]
	bool m_PauseEditorOnMetricLogged = false;


	public override void Awake()
	{
		base.Awake();

		Debug.Log("[AM] MetricsManager::Awake()");

		// The manager is initialised here, before the Init methods below add their modules to it.
		BrivaRo.Metrics.MetricsManager.Init(BrivaRo.Metrics.MetricsManager.LoggingMode.Verbose);

		InitFlurry();
		InitUnity();
		// A null task marks the first attempt, so InitFirebase may try to fix dependencies once
		// and then call itself again.
		InitFirebase(null);
		// Runs as a coroutine because InitFacebook polls frame by frame until Facebook is ready.
		StartCoroutine(InitFacebook());
	}

	#region Custom

	public static void LogEvent(string eventName)
	{
		// The event is sent with no parameters under CAT_FLURRY_AND_UNITY, so both modules may
		// receive it.
		BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_AND_UNITY, eventName, null);
	}

	public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters)
	{
		// More than 10 parameters only logs an error; the event is still sent with every
		// parameter. A null dictionary throws here.
		if (parameters.Count > 10)
		{
			Debug.LogError("MetricsManager::LogEventWithParameters() " + eventName + " has more than 10 parameters (" + parameters.Count);
		}

		// The values are copied into an object-valued dictionary because that is the type LogEvent
		// takes. Keys cannot repeat, since they come from a dictionary.
		Dictionary<string, object> dictParams = new Dictionary<string, object>();

		using (Dictionary<string, string>.Enumerator iter = parameters.GetEnumerator())
		{
			while (iter.MoveNext())
			{
				dictParams.Add(iter.Current.Key, iter.Current.Value);
			}
		}

		BrivaRo.Metrics.MetricsManager.LogEvent(CAT_FLURRY_AND_UNITY, eventName, dictParams);
	}

	[System.Obsolete("We're not sending google analytics. Only Flurry & Unity")]
	public static void LogGoogleEvent(string eventCategory, string action, long value = 0)
	{
		// NOTE: We don't have any adjectives or details for anything, so just pass in the action in place of the label.
		LogGoogleEvent(eventCategory, action, action, value);
	}

	/// <summary>
	/// Sends two events. For example, ("Shop","Buy","Gem",5) sends ("Shop","Buy",{Gem:5}) and
	/// ("FlurryGoogleMirror","Shop",{action:Buy,label:Gem,value:5}). The first event reaches a
	/// module only if that module's category list contains eventCategory.
	/// </summary>
	public static void LogGoogleEvent(string eventCategory, string action, string label, long value = 0)
	{
		// Flurry by itself

		string category = eventCategory;
		BrivaRo.Metrics.MetricsManager.LogEvent(category, action, new Dictionary<string, object> { { label, value } });

		// Flurry mirroring GA

		string mirrorCategory = CAT_FLURRY_GOOGLE_MIRROR;
		string mirrorEventName = eventCategory;
		BrivaRo.Metrics.MetricsManager.LogEvent(mirrorCategory, mirrorEventName, new Dictionary<string, object> { { "action", action }, { "label", label }, { "value", value } });
	}

	#endregion


	private static void LogEvent()
	{
	}

	void InitFlurry()
	{
		MetricsModule module = new FlurryAnalyticsModule();
		// The key from BuildConfig is passed to the module under the "FlurryKey" entry.
		string key = BuildConfig.GetData("FLURRY_API_KEY");
		Debug.Log("MetricsManager::InitFlurry()");
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("FlurryKey", key);

		module.Init(parameters);

		// allow 3rd party categories
		module.SetCategoryFilter(new List<string> { CAT_FLURRY_AND_UNITY, CAT_FLURRY_ONLY, CAT_FLURRY_GOOGLE_MIRROR});

		BrivaRo.Metrics.MetricsManager.AddModule(module);
	}

	void InitUnity()
	{
		Debug.Log("MetricsManager::InitUnity()");
		MetricsModule module = new UnityAnalyticsModule();
		module.Init(null);

		// allow 3rd party categories
		module.SetCategoryFilter(new List<string> { CAT_FLURRY_AND_UNITY });
		
		BrivaRo.Metrics.MetricsManager.AddModule(module);
	}

	// Setup Firebase Analytics
	void InitFirebase(Task task)
	{
		Debug.Log("MetricsManager::InitFirebase()");

		// If dependencies are missing on the first call, FixDependenciesAsync runs and
		// InitFirebase is called again with that task. On this second call the task is not null,
		// so a further failure logs an error instead of retrying without end.
		if (FirebaseApp.CheckDependencies() != DependencyStatus.Available)
		{
			if (task == null)
			{
				FirebaseApp.FixDependenciesAsync().ContinueWith(InitFirebase);
			}
			else
			{
				Debug.LogError("MetricsManager::InitFirebase() failed to resolve dependencies");
			}
		}
		else
		{
			FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
		}
	}

	// FB login: Get the deferred deep link URL
	IEnumerator InitFacebook()
	{
		// Yields once per frame until the Facebook manager reports that it is initialised.
		while (!FacebookLoginManager.IsInitialized)
		{
			// Wait until FB manager initialized
			yield return null;
		}

		FacebookLoginManager.CheckForDeferredDeepLink(LogFacebookAppLink);
	}

	void LogFacebookAppLink(IAppLinkResult result)
	{
		// Writes the link URLs and ref to the log, then each extra entry in ResultDictionary.
		Debug.Log("[MetricsManager::LogFacebookAppLink() url:" + result.Url + " target_url:" + result.TargetUrl);

		Debug.Log("[MetricsManager::LogFacebookAppLink() ref:" + result.Ref);

		// Extra appLink data is found in the result.ResultDictionary (https://developers.facebook.com/docs/ads-for-apps/deeplinking-overview)
		foreach (KeyValuePair<string, object> pair in result.ResultDictionary)
		{
			Debug.Log("[MetricsManager::LogFacebookAppLink() key:" + pair.Key + " value:" + pair.Value.ToString());
		}

		Debug.Log("[MetricsManager::LogFacebookAppLink() url:" + result.Url + " target_url:" + result.TargetUrl);
	}
}
