/*
 * Holds a calendar date as year, month and day, rebuilds it as midnight UTC, and converts it to
 * whole seconds since 1970-01-01; for example, 1970-01-02 gives 86400.
 */
using System;
using UnityEngine;

[Serializable]
public class DateTimeProperty : PropertyAttribute {
	public int Year;

	public int Month;

	public int Day;

	public DateTimeProperty(DateTime date) {
		Year = date.Year;
		Month = date.Month;
		Day = date.Day;
	}

	public DateTime Time {
		get {
			return new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Utc);
		}
	}

	public long GetEpoch() {
		TimeSpan timeSpan = Time - new DateTime(1970, 1, 1);
		return (long)timeSpan.TotalSeconds;
	}
}
