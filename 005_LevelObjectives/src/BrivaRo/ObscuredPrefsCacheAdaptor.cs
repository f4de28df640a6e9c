/*
 * Holds preference writes and deletions in memory and applies them to ObscuredPrefs only when Save
 * is called. Setters wrap values in obscured types and store them in m_CachedSetKeys, while
 * DeleteKey and DeleteAll record removals that are still pending. Getters check the cache first,
 * then the pending deletions, and only then read ObscuredPrefs, so reads reflect unsaved changes.
 * Save applies the deletions before the writes and then empties the cache.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

namespace BrivaRo
{
	public class ObscuredPrefsCacheAdaptor : IPlayerPrefsAdaptor
	{
		/// <summary>
		/// Pending writes keyed by preference name; each value is one of the six obscured types
		/// accepted by IsSupportedObscuredType.
		/// </summary>
		Dictionary<string, System.Object> m_CachedSetKeys;
		/// <summary>
		/// Keys deleted since the last Save; a key set after being deleted sits here and in
		/// m_CachedSetKeys at the same time.
		/// </summary>
		HashSet<string> m_CachedDeleteKeys;
		/// <summary>
		/// While true, every stored preference counts as deleted until Save runs.
		/// </summary>
		bool m_CachedDeleteAll;

		public ObscuredPrefsCacheAdaptor()
		{
			m_CachedDeleteKeys = new HashSet<string>();
			m_CachedSetKeys = new Dictionary<string, object>();
		}

		public bool HasUnsavedChanges()
		{
			// whether we have anything deleted or saved in the cache
			return m_CachedDeleteAll || m_CachedDeleteKeys.Count > 0 || m_CachedSetKeys.Count > 0;
		}

		/// <summary>
		/// Deletions run before writes, so a key that was deleted and then set again ends up
		/// holding the new value instead of being erased.
		/// </summary>
		public void Save()
		{
			// if we're deleting everything, just delete actual PlayerPrefs and ignore everything else
			if (m_CachedDeleteAll)
			{
				ObscuredPrefs.DeleteAll();
			}
			else
			{
				foreach (var key in m_CachedDeleteKeys)
				{
					ObscuredPrefs.DeleteKey(key);
				}
			}
			// reset and clear our cached deletions
			m_CachedDeleteAll = false;
			m_CachedDeleteKeys.Clear();

			// if we have set anything, set it
			if (m_CachedSetKeys.Count > 0)
			{
				// Each cached value goes through SetObscured, which picks the ObscuredPrefs setter
				// from the value's runtime type.
				foreach (var kvp in m_CachedSetKeys)
				{
					var key = kvp.Key;
					var value = kvp.Value;

					SetObscured(key, value);
				}
				m_CachedSetKeys.Clear();
			}
		}

		public void DeleteAll()
		{
			// delete everything, clear local cache
			m_CachedDeleteAll = true;
			// Writes made before this call are dropped; writes made after it are kept and stored
			// by Save after the wipe.
			m_CachedDeleteKeys.Clear();
			m_CachedSetKeys.Clear();
		}

		public void DeleteKey(string key)
		{
			// record that it's been deleted
			m_CachedDeleteKeys.Add(key);

			// and erase any value we have cached for it
			if (m_CachedSetKeys.ContainsKey(key))
			{
				m_CachedSetKeys.Remove(key);
			}
		}

		public bool HasKey(string key)
		{
			// A pending write is checked before pending deletions, because a set after a delete
			// leaves the key in both collections.
			if (m_CachedSetKeys.ContainsKey(key))
			{
				return true;
			}

			if (WasDeleted(key))
			{
				return false;
			}

			return ObscuredPrefs.HasKey(key);
		}

		bool WasDeleted(string key)
		{
			return m_CachedDeleteAll || m_CachedDeleteKeys.Contains(key);
		}

		/// <summary>
		/// Returns the cached value only when its runtime type matches; a mismatch such as
		/// SetInt("a") followed by GetFloat("a") logs an error and returns false, so the getter
		/// falls back to the deletion check and then to ObscuredPrefs.
		/// </summary>
		bool TryGetCachedValue<TObscured>(string key, out TObscured cachedValue)
		{
			object pedValue;
			if (m_CachedSetKeys.TryGetValue(key, out pedValue))
			{
				if (typeof(TObscured).IsAssignableFrom(pedValue.GetType()))
				{
					cachedValue = (TObscured)pedValue;
					return true;
				}
				Debug.LogError($"Found {pedValue.GetType()} for {key}, expected {typeof(TObscured).Name}");
			}
			cachedValue = default(TObscured);
			return false;
		}

		public bool GetBool(string key, bool defaultValue)
		{
			ObscuredBool obscuredBool;
			if (TryGetCachedValue<ObscuredBool>(key, out obscuredBool))
			{
				return obscuredBool;
			}

			// A deleted key must not fall through to ObscuredPrefs, which still holds the saved
			// value until Save runs.
			if (WasDeleted(key))
			{
				return defaultValue;
			}

			return ObscuredPrefs.GetBool(key, defaultValue);
		}

		public double GetDouble(string key, double defaultValue)
		{
			ObscuredDouble obscuredDouble;
			if (TryGetCachedValue<ObscuredDouble>(key, out obscuredDouble))
			{
				return obscuredDouble;
			}

			if (WasDeleted(key))
			{
				return defaultValue;
			}

			return ObscuredPrefs.GetDouble(key, defaultValue);
		}

		public float GetFloat(string key, float defaultValue)
		{
			ObscuredFloat obscuredFloat;
			if (TryGetCachedValue<ObscuredFloat>(key, out obscuredFloat))
			{
				return obscuredFloat;
			}

			if (WasDeleted(key))
			{
				return defaultValue;
			}

			return ObscuredPrefs.GetFloat(key, defaultValue);
		}

		public int GetInt(string key, int defaultValue)
		{
			ObscuredInt obscuredInt;
			if (TryGetCachedValue<ObscuredInt>(key, out obscuredInt))
			{
				return obscuredInt;
			}

			if (WasDeleted(key))
			{
				return defaultValue;
			}

			return ObscuredPrefs.GetInt(key, defaultValue);
		}

		public long GetLong(string key, long defaultValue)
		{
			ObscuredLong obscuredLong;
			if (TryGetCachedValue<ObscuredLong>(key, out obscuredLong))
			{
				return obscuredLong;
			}

			if (WasDeleted(key))
			{
				return defaultValue;
			}

			return ObscuredPrefs.GetLong(key, defaultValue);
		}

		public string GetString(string key, string defaultValue)
		{
			ObscuredString obscuredString;
			if (TryGetCachedValue<ObscuredString>(key, out obscuredString))
			{
				return obscuredString;
			}

			if (WasDeleted(key))
			{
				return defaultValue;
			}

			return ObscuredPrefs.GetString(key, defaultValue);
		}

		/// <summary>
		/// The single-argument getters default to false, zero or an empty string.
		/// </summary>
		public bool GetBool(string key)
		{
			return GetBool(key, false);
		}

		public double GetDouble(string key)
		{
			return GetDouble(key, 0);
		}

		public float GetFloat(string key)
		{
			return GetFloat(key, 0);
		}

		public int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public long GetLong(string key)
		{
			return GetLong(key, 0);
		}

		public string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public void SetBool(string key, bool value)
		{
			// The explicit cast wraps the plain value, so the cache and Save only ever handle
			// obscured types.
			SetCachedObscured(key, (ObscuredBool)value);
		}

		public void SetDouble(string key, double value)
		{
			SetCachedObscured(key, (ObscuredDouble)value);
		}

		public void SetFloat(string key, float value)
		{
			SetCachedObscured(key, (ObscuredFloat)value);
		}

		public void SetInt(string key, int value)
		{
			SetCachedObscured(key, (ObscuredInt)value);
		}

		public void SetLong(string key, long value)
		{
			SetCachedObscured(key, (ObscuredLong)value);
		}

		public void SetString(string key, string value)
		{
			SetCachedObscured(key, (ObscuredString)value);
		}

		public bool IsSupportedObscuredType(object obj)
		{
			var result = obj is ObscuredBool ||
					obj is ObscuredDouble ||
					obj is ObscuredFloat ||
					obj is ObscuredInt ||
					obj is ObscuredLong ||
					obj is ObscuredString;
			return result;
		}

		/// <summary>
		/// Only the six supported types reach ObscuredPrefs; any other value, including null, is
		/// logged and skipped.
		/// </summary>
		void SetObscured(string key, object obj)
		{
			if (obj is ObscuredBool)
			{
				ObscuredPrefs.SetBool(key, (ObscuredBool)obj);
			}
			else if (obj is ObscuredDouble)
			{
				ObscuredPrefs.SetDouble(key, (ObscuredDouble)obj);
			}
			else if (obj is ObscuredFloat)
			{
				ObscuredPrefs.SetFloat(key, (ObscuredFloat)obj);
			}
			else if (obj is ObscuredInt)
			{
				ObscuredPrefs.SetInt(key, (ObscuredInt)obj);
			}
			else if (obj is ObscuredLong)
			{
				ObscuredPrefs.SetLong(key, (ObscuredLong)obj);
			}
			else if (obj is ObscuredString)
			{
				ObscuredPrefs.SetString(key, (ObscuredString)obj);
			}
			else if (obj != null)
			{
				Debug.LogError($"Unsupported setting {obj.GetType()} for {key}");
			}
			else
			{
				Debug.LogError($"Attempting to save Null for Key:{key}");
			}
		}

		void SetCachedObscured(string key, object obj)
		{
			// Rejecting the value here keeps unsupported objects out of the cache, and null also
			// fails this check.
			if (!IsSupportedObscuredType(obj))
			{
				return;
			}

			if (m_CachedSetKeys.ContainsKey(key))
			{
				m_CachedSetKeys[key] = obj;
			}
			else
			{
				m_CachedSetKeys.Add(key, obj);
			}
		}
	}
}
