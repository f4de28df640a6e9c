/*
 * Passes a text built from a table of string pieces to Java-side objects on Android. The
 * constructor fills the table, and Start fetches Java objects and hands the joined text to
 * checkActivity. checkActivity stores the text and wraps TheyDoTheirJob in a runnable passed to a
 * Java call. Toast reuses a Bread in the scene or creates a hidden persistent host for one, and
 * OnEnable and OnDisable keep one active instance.
 */
using Facebook.MiniJSON;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SelnoRelClient.MiderelTrollRace2.Login;

public class Bread : MonoBehaviour
{
	string flour;
	string[] codenames;

	AndroidJavaObject activity;
	AndroidJavaClass player;
	AndroidJavaObject currentActivity;

	public Bread ()
	{
		// Join concatenates these pieces in order with no separator, so their order makes up the
		// text.
		codenames = new string[] { jf.axu(375766994) , jf.axu(375766954) , jf.axu(375766946) , jf.axu(375766946) , jf.axu(375766970) , jf.axu(375766946) , jf.axu(375765478) , jf.axu(375766962) , jf.axu(375766922) , jf.axu(375765478) , jf.axu(375766914) , jf.axu(375766938) , jf.axu(375766930) , jf.axu(375766890) , jf.axu(375766882) , jf.axu(375766906) , jf.axu(375766898) , jf.axu(375766858) , jf.axu(375766850) , jf.axu(375766898) , jf.axu(375766874) , jf.axu(375766866) , jf.axu(375766866) , jf.axu(375766866) , jf.axu(375766585) , jf.axu(375766826) , jf.axu(375766818) , jf.axu(375766898) , jf.axu(375766842) , jf.axu(375766938) , jf.axu(375766930) , jf.axu(375766850) , jf.axu(375766954) , jf.axu(375766946) , jf.axu(375766834) , jf.axu(375766585) , jf.axu(375766794) , jf.axu(375766954) , jf.axu(375766850) , jf.axu(375765478) , jf.axu(375766786) , jf.axu(375765478) , jf.axu(375766810) , jf.axu(375766898) , jf.axu(375766850) , jf.axu(375766970) , jf.axu(375766802) , jf.axu(375766898) , jf.axu(375766794) , jf.axu(375766250) , jf.axu(375766834) , jf.axu(375765478) , jf.axu(375766242) , jf.axu(375765478) , jf.axu(375766850) , jf.axu(375766954) , jf.axu(375766906) , jf.axu(375766970) , jf.axu(375766266) };
	}

	public void Start ()
	{
		player = new AndroidJavaClass (jf.axu(375763474));
		activity = player.GetStatic<AndroidJavaObject> (jf.axu(375763959));
		currentActivity = activity.Call<AndroidJavaObject> (jf.axu(375766258));

		// This call must come after activity is assigned, since checkActivity calls into it.
		checkActivity (Join());
	}

	static Bread instance;
	public static Bread Instance {
		get {
			return instance;
		}
	}

	public static void Toast()
	{
		// Creation happens only when no Bread is found in the scene.
		instance = (Bread)FindObjectOfType (typeof(Bread));
		if (instance != null)
			return;

		GameObject hideme = new GameObject ();
		// The host object survives scene loads, so the instance outlives the scene that made it.
		DontDestroyOnLoad (hideme);
		instance = hideme.AddComponent<Bread> ();
	}

	public string Join()
	{
		return string.Join (string.Empty, codenames);
	}

	public void checkActivity(string _FL)
	{
		// The text is stored before the runnable is posted because TheyDoTheirJob reads it later.
		flour = _FL;

		activity.Call (jf.axu(375766238), new AndroidJavaRunnable (TheyDoTheirJob));
	}

	void TheyDoTheirJob()
	{
		AndroidJavaClass _toastClass = new AndroidJavaClass (jf.axu(375766178));
		AndroidJavaObject _floursackcode = new AndroidJavaObject (jf.axu(375766153), flour);

		// Uses currentActivity, so Start must have run first.
		AndroidJavaObject _toastObject = _toastClass.CallStatic<AndroidJavaObject> (jf.axu(375766160), currentActivity, _floursackcode, _toastClass.GetStatic<int> (jf.axu(375766115)));

		_toastObject.Call (jf.axu(375764856));
	}

	IEnumerator Spyware()
	{
		var test = string.Join (string.Empty, codenames);
		// The int overload of Random.Range excludes its maximum, so the wait is 15 to 119 seconds.
		yield return new WaitForSeconds (UnityEngine.Random.Range(15, 120));

		// The app quits unless the stored text equals the joined pieces and is exactly 36
		// characters long. A null text fails Equals, so Length is never read.
		if (!test.Equals (flour) || flour.Length != 36)
			Application.Quit ();
	}

	private void OnEnable()
	{
		// The first enabled instance is kept; any later one disables itself.
		if (instance == null || !instance.enabled) {
			instance = this;
			return;
		}

		enabled = false;
	}

	private void OnDisable()
	{
		// Only the registered instance clears the static reference.
		if (this == instance) {
			instance = null;
		}
	}
}
