using UnityEngine;
using System.Collections;

/// <summary>
/// Class that allows you to check if a Particle System is alive and, if it is not, to deactivate or destroy its GameObject automatically.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour {
	/// <summary>
	///  OnlyDeactivate: if checked, the GameObject will only be deactivated, not destroyed.
	/// </summary>
	public bool OnlyDeactivate;

	void OnEnable()
	{
		// A coroutine started by string is looked up by method name, so the string must match the
		// coroutine's name.
		StartCoroutine (jf.axu(375759781));
	}

	private IEnumerator CheckIfAlive ()
	{
		ParticleSystem particle = GetComponent<ParticleSystem> ();
		// Polls every half second, counting children via IsAlive(true). Disabling stops the
		// coroutine, and OnEnable re-arms it.
		while(true)
		{
			if(particle != null)
			{
				if(!particle.IsAlive(true))
				{
					if(OnlyDeactivate)
					{
						if(gameObject != null)
							gameObject.SetActive(false);
					}
					else
					{
						if(gameObject != null)
							Destroy(gameObject);
					}
					break;
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
}
