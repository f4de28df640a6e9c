using UnityEngine;

/// <summary>
/// Class that smoothly fades the intensity of the Light, with the possibility of destroying the GameObject after fading.
/// </summary>
[RequireComponent(typeof(Light))]
public class CFX_LightIntensityFade : MonoBehaviour 
{
	/// <summary>
	/// The delay in seconds before the Light appears.
	/// </summary>
	public float delay = 0, finalIntensity;

	private float initialIntensity;

	///<summary>
	/// The duration in seconds before the Light disappears.
	/// </summary>
	public float duration = 1;

	/// <summary>
	/// Destroy the GameObject after fading.
	/// </summary>
	public bool autodestruct;
	

	private float currentDuration;
	private float cdelay;

	void Start()
	{
		// OnEnable runs before Start on the first activation, so the initial intensity is read
		// after the first reset.
		initialIntensity = this.GetComponent<Light>().intensity;
	}
	void OnEnable () 
	{
		// Resetting here replays the delay and fade each time the object is enabled.
		currentDuration = 0;
		cdelay = delay;
		if(delay > 0)
			this.GetComponent<Light>().enabled = false;
	}

	void Update () 
	{
		if(cdelay > 0)
		{
			cdelay -= Time.deltaTime;
			if(cdelay <= 0)
				this.GetComponent<Light>().enabled = true;
		}
		else
		{
			// A linear fade over duration. Example: initial 4, final 0, duration 2 gives 2 after
			// one second.
			if(currentDuration/duration < 1)
			{
				this.GetComponent<Light>().intensity = Mathf.Lerp(initialIntensity, finalIntensity, currentDuration/duration);
				currentDuration += Time.deltaTime;
			}
			else
			{
				if(autodestruct)
					Destroy(this.gameObject);
			}               
		}
	}
}
