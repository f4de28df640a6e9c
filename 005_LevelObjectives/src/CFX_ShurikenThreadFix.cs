using UnityEngine;
using System.Collections;

/// <summary>
/// Thread fixer script for Shuriken Particle Systems with SubEmitters.
/// </summary>
public class CFX_ShurikenThreadFix : MonoBehaviour {
	private ParticleSystem[] systems;

	void OnEnable () 
	{
		// Every child system is stopped and cleared, then restarted one frame later.
		systems = GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem system in systems)
		{
			system.Stop(true);
			system.Clear(true);
		}
		// Started by name, so the string must match the coroutine method's name.
		StartCoroutine (jf.axu(375759752));
	}

	IEnumerator WaitFrame()
	{
		yield return null;
		foreach(ParticleSystem system in systems)
		{
			system.Play(true);
		}
	}

}
