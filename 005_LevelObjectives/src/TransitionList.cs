/*
 * Serializable set of zone transition settings: audio and render change flags, two fog setups, sky
 * quad material and UV transform, camera clear colour, and a bloom range with a curve and time.
 * CopyFrom overwrites every field from another instance.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TransitionList 
{
	public string zoneName;
	
	public bool audioChange;
	public bool renderChange;
	
	public bool fogActive;
	public Color fogColor;
	public float fogDensity;
	public float fogStart;
	public float fogEnd;

	public Color fog2Color;
	public float fog2Density;
	public float fog2Start;
	public float fog2End;

	public Material skyQuadMaterial;
	/// <summary>
	/// Tiling of (1,1) maps the texture once across the quad.
	/// </summary>
	public Vector2 skyQuadUVTiling = new Vector2(1,1);
	public Vector2 skyQuadUVOffset;

	[Obsolete]
	public Color ambientLightColor;
	public Color cameraClearColor;

	public float bloomThresholdMin;
	public float bloomIntensityMin;

	public float bloomThresholdMax;
	public float bloomIntensityMax;
	
	public bool undergroundBool;
	public AnimationCurve BloomCurve;

	public float bloomTime;

	public void CopyFrom(TransitionList rhs)
	{
		zoneName = rhs.zoneName;
		audioChange = rhs.audioChange;
		renderChange = rhs.renderChange;
		fogActive = rhs.fogActive;
		fogColor = rhs.fogColor;
		fogDensity = rhs.fogDensity;
		fogStart = rhs.fogStart;
		fogEnd = rhs.fogEnd;


		fog2Color = rhs.fog2Color;
		fog2Density = rhs.fog2Density;
		fog2Start = rhs.fog2Start;
		fog2End = rhs.fog2End;

		// Material and BloomCurve's AnimationCurve are reference types, so this instance ends up
		// sharing those objects with rhs rather than holding copies.
		skyQuadMaterial = rhs.skyQuadMaterial;
		skyQuadUVTiling = rhs.skyQuadUVTiling;
		skyQuadUVOffset = rhs.skyQuadUVOffset;;
		
		ambientLightColor = rhs.ambientLightColor;
		cameraClearColor = rhs.cameraClearColor;
		
		bloomThresholdMin = rhs.bloomThresholdMin;
		bloomIntensityMin = rhs.bloomIntensityMin;
		bloomThresholdMax = rhs.bloomThresholdMax;
		bloomIntensityMax = rhs.bloomIntensityMax;
		
		undergroundBool = rhs.undergroundBool;
		BloomCurve = rhs.BloomCurve;
		bloomTime = rhs.bloomTime;
	}
}
