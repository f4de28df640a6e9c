/*
 * Holds a metric event name and key/value parameters for a trigger object. Validation throws on a
 * missing event name, an empty key or a repeated key. SendMetrics only logs bad parameters and
 * skips them, so the event is still sent to MetricsManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetricTriggerData : TriggerObjectData
{
	[Header("Metric Raw Data")]
	[SerializeField] private string m_Event;
	[SerializeField] private Parameter[] m_Parameters;

	// ===================================================================
	public override void RunValidation()
	{
		base.RunValidation();
		
		if (string.IsNullOrEmpty(m_Event))
		{
			throw new ValidationException("Event name is not defined on metric object data: " + name, gameObject, null);
		}

		for (int i = 0; i < m_Parameters.Length; i++)
		{
			if (string.IsNullOrEmpty(m_Parameters[i].Key))
			{
				throw new ValidationException("Parameter key is not defined on metric object data: " + name, gameObject, null);
			}

			// Counts every entry with this key, including entry i itself, so a count above 1 means
			// a repeat; for keys a, b, a the check at i = 0 counts 2 and throws.
			int count = 0;
			foreach (var p in m_Parameters)
			{
				if (p.Key == m_Parameters[i].Key)
				{
					count += 1;
				}
			}

			if (count > 1)
			{
				throw new ValidationException("Parameter with same key on metric object data '" + name + "', key: " + m_Parameters[i].Key, gameObject, null);
			}
		}
	}

	// ===================================================================
	public static MetricTriggerData CreateMetricZone()
	{
		MetricTriggerData result = new GameObject("MetricTriggerData").AddComponent<MetricTriggerData>();

		result.layer = 14;
		result.triggerTag = ("MetricZoneTrigger");	// zones all use the same tag

		return result;
	}

	// ===================================================================
	public void SendMetrics()
	{
		var parameters = new Dictionary<string, string>(m_Parameters.Length);

		for (int i = 0; i < m_Parameters.Length; i++)
		{
			if (string.IsNullOrEmpty(m_Parameters[i].Key))
			{
				Debug.LogError("Parameter key is not defined on metric object data: " + name, gameObject);
				continue;
			}

			// The first entry for a key wins and later repeats are logged and dropped, so keys a,
			// b, a send only the first a and b.
			if (parameters.ContainsKey(m_Parameters[i].Key))
			{
				Debug.LogError("Parameter with same key on metric object data: " + name, gameObject);
				continue;
			}

			parameters.Add(m_Parameters[i].Key, m_Parameters[i].Value);
		}
		
		// If no parameters are configured or every key was empty, the event is logged without
		// parameters.
		if (parameters.Count == 0)
		{
			MetricsManager.LogEvent(m_Event);
		}
		else
		{
			MetricsManager.LogEventWithParameters(m_Event, parameters);
		}
	}

	// ===================================================================
	[System.Serializable]
	private sealed class Parameter
	{
		public string Key;
		public string Value;
	}
}
