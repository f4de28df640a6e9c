using UnityEngine;

/// <summary>
/// Class that smoothly change the Light intensity on loop between 2 values.
/// </summary>
[RequireComponent(typeof(Light))]
public class CFX_LightFlicker : MonoBehaviour 
{
	/// <summary>
	///The additional intensity that will be added to the initial intensity of the Light.
	/// </summary>
	public float addIntensity = 1;

	/// <summary>
	/// The speed of the change of the Light intensity.
	/// </summary>
	public float smoothFactor = 1;

	/// <summary>
	/// Loop the change of the Light intensity.
	/// </summary>
	public bool loop;

	private float minIntensity;
	private float maxIntensity;
	private float initIntensity;
 
	void Awake()
	{
		// Captured once, so enabling again does not compound the added intensity.
		initIntensity = this.GetComponent<Light>().intensity;
	}
	
	void OnEnable()
	{
		minIntensity = initIntensity;
		maxIntensity = minIntensity + addIntensity;
	}
	
	void Update()
	{
		// The noise value is roughly 0 to 1 and Lerp clamps it. Example: initial 2 and add 1
		// flicker between 2 and 3.
		this.GetComponent<Light>().intensity = Mathf.Lerp(minIntensity, maxIntensity, Mathf.PerlinNoise(Time.time * smoothFactor, 0.0f) );
	}
}
