// Stand-in for NGUI's PropertyReference: a component's public field or property named for reading and writing.
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class PropertyReference
{
	[SerializeField] Component mTarget;
	[SerializeField] string mName;

	[NonSerialized] FieldInfo mField = null;
	[NonSerialized] PropertyInfo mProperty = null;

	public Component target
	{
		get { return mTarget; }
		set { mTarget = value; mProperty = null; mField = null; }
	}

	public string name
	{
		get { return mName; }
		set { mName = value; mProperty = null; mField = null; }
	}

	public bool isValid { get { return (mTarget != null && !string.IsNullOrEmpty(mName)); } }

	public bool isEnabled
	{
		get
		{
			if (mTarget == null) return false;
			MonoBehaviour mb = (mTarget as MonoBehaviour);
			return (mb == null || mb.enabled);
		}
	}

	public PropertyReference () { }

	public PropertyReference (Component target, string fieldName)
	{
		mTarget = target;
		mName = fieldName;
	}

	/// <summary>
	/// The current value, or null when the member can't be found or read.
	/// </summary>

	public object Get ()
	{
		if (mProperty == null && mField == null && isValid) Cache();

		if (mProperty != null)
		{
			if (mProperty.CanRead)
				return mProperty.GetValue(mTarget, null);
		}
		else if (mField != null)
		{
			return mField.GetValue(mTarget);
		}
		return null;
	}

	/// <summary>
	/// Writes the value, converted to the member's type where it can be. False when that fails.
	/// </summary>

	public bool Set (object value)
	{
		if (mProperty == null && mField == null && isValid) Cache();
		if (mProperty == null && mField == null) return false;

		Type to = (mProperty != null) ? mProperty.PropertyType : mField.FieldType;

		if (value != null && !to.IsAssignableFrom(value.GetType()))
		{
			// When the value can't be converted, this stub returns false without any message,
			// whereas NGUI's Set also logs an error naming both types while the game is playing.
			try { value = Convert.ChangeType(value, to); }
			catch (Exception) { return false; }
		}
		else if (value == null && to.IsValueType)
		{
			return false;
		}

		if (mField != null)
		{
			mField.SetValue(mTarget, value);
			return true;
		}
		if (mProperty.CanWrite)
		{
			mProperty.SetValue(mTarget, value, null);
			return true;
		}
		return false;
	}

	bool Cache ()
	{
		if (mTarget != null && !string.IsNullOrEmpty(mName))
		{
			Type type = mTarget.GetType();
			mField = type.GetField(mName);
			mProperty = type.GetProperty(mName);
		}
		else
		{
			mField = null;
			mProperty = null;
		}
		return (mField != null || mProperty != null);
	}

	public override string ToString ()
	{
		if (mTarget == null) return null;
		string type = mTarget.GetType().ToString();
		return string.IsNullOrEmpty(mName) ? type : type + "." + mName;
	}
}
