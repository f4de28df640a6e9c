/*
 * Lazily fetches the current Android activity through the Unity player class and caches it
 * statically.
 */
using System;
using UnityEngine;

public class AndroidUtil
{
	private static AndroidJavaObject activity;

	public static AndroidJavaObject Activity
	{
		get
		{
			if (activity == null)
			{
				try
				{
					AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					activity = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
				}
				catch (Exception ex)
				{
					// The field stays null after a failure, so the lookup is retried on the next
					// access.
					Debug.LogError(ex.Message);
				}
			}
			return activity;
		}
	}
}
