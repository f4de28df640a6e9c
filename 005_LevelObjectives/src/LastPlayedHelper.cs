/*
 * Measures how long the player was away and reports it as a retention analytics event. Start and
 * every unpause run ProcessLastPlayed, which waits for the User and MetricsManager singletons and
 * reads the tick count stored under "timeSinceLastPlayed". When more than m_iMinutes have passed,
 * it logs a bucketed Retention event and restamps the setting; on a first run it only stores the
 * stamp. m_bHandling stops a second pass from starting while one is still waiting.
 */
using System;
using System.Collections;
using UnityEngine;

public class LastPlayedHelper : SingletonMonoBehaviour<LastPlayedHelper>
{
	private bool m_bHandling;

	private int m_iMinutes = 5;

	private void Start()
	{
		if (!m_bHandling)
		{
			StartCoroutine(ProcessLastPlayed());
		}
	}

	private void OnApplicationPause(bool bPauseStatus)
	{
		if (!(SingletonMonoBehaviour<User>.Instance == null) && !bPauseStatus && !m_bHandling)
		{
			StartCoroutine(ProcessLastPlayed());
		}
	}

	private IEnumerator ProcessLastPlayed()
	{
		m_bHandling = true;
		while (SingletonMonoBehaviour<User>.Instance == null || SingletonMonoBehaviour<MetricsManager>.Instance == null)
		{
			yield return null;
		}
		long lNow = 0L;
		if (SingletonMonoBehaviour<User>.Instance.GetSetting("timeSinceLastPlayed", out lNow))
		{
			long lSettingDifference = DateTime.Now.Ticks - lNow;
			// 600000000 ticks is one minute, so the default 5 gives a 3,000,000,000-tick
			// threshold. The stamp only moves forward when an event is logged.
			if (lSettingDifference > m_iMinutes * 600000000L)
			{
				MetricsManager.LogGoogleEvent("Retention", GetTimePeriodStep(Mathf.FloorToInt((float)(lSettingDifference / 600000000L))), 1L);
				SingletonMonoBehaviour<User>.Instance.SetSetting("timeSinceLastPlayed", DateTime.Now.Ticks);
			}
			else
			{
				PrintDebugInfo("Not logging event, not enough time has passed since last time.");
			}
		}
		else
		{
			PrintDebugInfo("First time playing, setting value.");
			SingletonMonoBehaviour<User>.Instance.SetSetting("timeSinceLastPlayed", DateTime.Now.Ticks);
		}
		m_bHandling = false;
	}

	/// <summary>
	/// Example: 90 minutes is 0.0625 days and gives "Day 1, less than 1 days"; 3000 minutes is
	/// about 2.08 days and gives Day 3. From 7 up to 8 days the loop finds no match and falls
	/// through to Day 7+.
	/// </summary>
	private string GetTimePeriodStep(int iMinutes)
	{
		float fHours = (float)iMinutes / 60f;
		float fDays = fHours / 24f;
		if (fDays <= 0f && fHours <= 12f)
		{
			return "1 day, less than 12 hours";
		}
		if (fDays < 8f)
		{
			for (int i = 1; i <= 7; i++)
			{
				if (fDays < (float)i)
				{
					return "Day " + i + ", less than " + i + " days";
				}
			}
		}
		return "Day 7+, greater than 7 days";
	}

	private void PrintDebugInfo(string sMessage)
	{
		Debug.Log($"LastPlayedHelper: {sMessage}");
	}
}
