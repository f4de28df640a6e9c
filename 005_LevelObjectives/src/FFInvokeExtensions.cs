using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Delayed calls on a MonoBehaviour, by method name or by Action, after a time in seconds or a
/// number of frames. Like the engine's Invoke they still run while the behaviour is disabled or
/// its object inactive, and are dropped once the behaviour is destroyed.
/// </summary>
public static class FFInvokeExtensions
{
	const BindingFlags kMethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	/// <summary>
	/// Calls the named method with arg after delay seconds of game time. A method without a
	/// parameter is called without it.
	/// </summary>
	public static void InvokeFF(this MonoBehaviour behaviour, string methodName, float delay, object arg)
	{
		FFInvokeRunner.Instance.AddAfterTime(behaviour, null, () => CallByName(behaviour, methodName, arg), delay);
	}

	/// <summary>
	/// Calls the action once the given number of frames has passed; 1 is the next frame.
	/// </summary>
	public static void InvokeFrameFF(this MonoBehaviour behaviour, Action action, int frames)
	{
		FFInvokeRunner.Instance.AddAfterFrames(behaviour, action, action, frames);
	}

	/// <summary>
	/// Calls the named method, without arguments, once the given number of frames has passed.
	/// </summary>
	public static void InvokeFrameFF(this MonoBehaviour behaviour, string methodName, int frames)
	{
		FFInvokeRunner.Instance.AddAfterFrames(behaviour, null, () => CallByName(behaviour, methodName, null), frames);
	}

	/// <summary>
	/// Drops every call of this action still waiting on this behaviour.
	/// </summary>
	public static void CancelInvokeFF(this MonoBehaviour behaviour, Action action)
	{
		FFInvokeRunner.Instance.Cancel(behaviour, action);
	}

	static void CallByName(MonoBehaviour behaviour, string methodName, object arg)
	{
		MethodInfo method = null;
		// A method taking the argument is preferred; one without parameters is the fallback.
		if (arg != null)
		{
			method = FindMethod(behaviour.GetType(), methodName, 1);
		}
		if (method == null)
		{
			method = FindMethod(behaviour.GetType(), methodName, 0);
		}
		if (method == null)
		{
			Debug.LogError(string.Format("Trying to Invoke method: {0}.{1} couldn't be called.", behaviour.GetType().Name, methodName), behaviour);
			return;
		}

		try
		{
			method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new object[] { arg });
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException ?? e, behaviour);
		}
	}

	static MethodInfo FindMethod(Type type, string methodName, int parameterCount)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			MethodInfo[] methods = t.GetMethods(kMethodFlags);
			for (int i = 0; i < methods.Length; i++)
			{
				if (methods[i].Name == methodName && !methods[i].IsGenericMethodDefinition && methods[i].GetParameters().Length == parameterCount)
				{
					return methods[i];
				}
			}
		}
		return null;
	}
}
