/*
 * Extension methods that turn a TimeSpan into display text: a fractional year count, an
 * hours:minutes:seconds clock whose hours absorb whole days, a days-or-clock variant, and a
 * two-unit summary. The last two take their unit wording from LocalisationManager strings, which
 * they use as format patterns.
 */
using UnityEngine;
using System;

public static class TimespanExtension
{
    public static string ToReadableAgeString(this TimeSpan a)
    {
		// Dividing by 365.25 averages in leap years, so 730.5 days gives "2.0 years".
		string s = string.Format("{0:0.0} years", a.TotalDays/365.25);
		return s;
    }
	
    public static string ToReadableString(this TimeSpan a)
    {
        // Whole days are folded into the hours field, so 1 day 2 h 3 min 4 s gives "26:03:04"
        // instead of wrapping at 24.
        string h = string.Format("{0:00}:{1:00}:{2:00}", a.Hours + (int)a.TotalDays*24, a.Minutes, a.Seconds);
        return h;
    }

    public static string ToReadableStringWithDays(this TimeSpan a) 
	{
        string h = string.Empty;
        if (a.TotalDays >= 1d) 
		{
			if(SingletonMonoBehaviour<LocalisationManager>.Instance != null)
			{
                // The singular pattern is used only below two whole days: 1.5 days prints the Day
                // pattern with 1, and 3.2 days prints Days with 3. If no LocalisationManager
                // exists, the result stays empty.
                h = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.
					GetLocalisation(a.TotalDays < 2d ? LocalisationEnum.Day : LocalisationEnum.Days), (int)a.TotalDays);
			}
        }
        else 
		{
            h = string.Format("{0:00}:{1:00}:{2:00}", a.Hours + (int)a.TotalDays*24, a.Minutes, a.Seconds);
        }
        return h;
    }
	
	public static string ToSignificantValues(this TimeSpan a)
	{
		string o = string.Empty;
		
		//Find our first significant value
		double[] timeValues = new double[]{a.Days, a.Hours, a.Minutes, a.Seconds};
		string[] timeStrings = new string[]{
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Day),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Days),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hour),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hours),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Minute),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Minutes),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Second),
			SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Seconds)};
		
		int k=0;
		// Skips leading zero components to find the largest nonzero unit.
		for(;k<timeValues.Length && timeValues[k]<=0;k++){}

		// Backs k off so that a following unit always exists. An all-zero span, or one with only
		// seconds, ends at k=2 and prints minutes and seconds.
		if(k==timeValues.Length)
			k--;
		if(k==timeValues.Length-1)
			k--;
		
		// Each unit has its singular form at k*2 and its plural at k*2+1. For example, 1 day 0
		// hours prints the Day form with 1 and the Hours form with 0.
		string k0 = string.Format(timeValues[k] != 1 ? timeStrings[k*2+1] : timeStrings[k*2], timeValues[k]); 
		string k1 = string.Format(timeValues[k+1] != 1 ? timeStrings[(k+1)*2+1] : timeStrings[(k+1)*2], timeValues[k+1]);
		
		o = string.Format("{0} {1}", k0,k1);
		return o;
	}
}
