/*
 * A serializable bundle of render settings for one effect: fog layers, cloud fog, material tints,
 * background mode, sky gradient, clear colour and bloom. CopyFrom makes a working duplicate, and
 * Lerp fills this instance by blending two others. ApplyLerped pushes the values into the
 * curved-world fog controller, RenderSettings fog, the main camera and bloom, and then ApplySkybox
 * sets the clear flags and the sky gradient texture. Continuous values blend on a distance
 * fraction and bloom on its own fraction, while the background mode switches by rule rather than
 * blending.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityStandardAssets.ImageEffects;

[Serializable]
public class EffectsState
{
	public enum eBackground
	{
		ClearColor = 0,
		SkyQuad = 1,
		SkyBox = 2,
		SkyCamera = 3
	}

	[FormerlySerializedAs("zoneName")]
	public string effectName;

	public TransitionData[] transitions = new TransitionData[0];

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

	public float cloudFogDensity;

	public float cloudFogStart;

	public float cloudFogEnd;

	public MaterialTint[] MaterialTints = new MaterialTint[0];

	public eBackground backgroundMode;

	public Gradient skyQuadGradient;

	public Material skyBoxMaterial;

	public Color cameraClearColor;

	[FormerlySerializedAs("bloomThresholdMin")]
	public float bloomThreshold;

	[FormerlySerializedAs("bloomIntensityMin")]
	public float bloomIntensity;

	public AnimationCurve BloomCurve;

	public float bloomTime;

	/// <summary>
	/// Builds a new Gradient from the source's keys, so later edits to the copy leave the source
	/// untouched.
	/// </summary>
	public static Gradient GradientCopy(Gradient origGrad)
	{
		Gradient gradient = new Gradient();
		gradient.SetKeys(origGrad.colorKeys, origGrad.alphaKeys);
		return gradient;
	}

	/// <summary>
	/// Returns the first tint whose Name matches. With no match, tint is set to the default value
	/// and the result is false.
	/// </summary>
	public bool GetMaterialTint(string nickname, out MaterialTint tint)
	{
		for (int i = 0; i < MaterialTints.Length; i++)
		{
			if (MaterialTints[i].Name == nickname)
			{
				tint = MaterialTints[i];
				return true;
			}
		}
		tint = default(MaterialTint);
		return false;
	}

	/// <summary>
	/// Copies every field except transitions. The gradient is rebuilt and the tint array
	/// reallocated, while the skybox material and the BloomCurve reference are shared with the
	/// source.
	/// </summary>
	public void CopyFrom(EffectsState copy)
	{
		effectName = copy.effectName;
		audioChange = copy.audioChange;
		renderChange = copy.renderChange;
		fogActive = copy.fogActive;
		fogColor = copy.fogColor;
		fogDensity = copy.fogDensity;
		fogStart = copy.fogStart;
		fogEnd = copy.fogEnd;
		fog2Color = copy.fog2Color;
		fog2Density = copy.fog2Density;
		fog2Start = copy.fog2Start;
		fog2End = copy.fog2End;
		cloudFogDensity = copy.cloudFogDensity;
		cloudFogStart = copy.cloudFogStart;
		cloudFogEnd = copy.cloudFogEnd;
		backgroundMode = copy.backgroundMode;
		skyQuadGradient = GradientCopy(copy.skyQuadGradient);
		skyBoxMaterial = copy.skyBoxMaterial;
		cameraClearColor = copy.cameraClearColor;
		bloomThreshold = copy.bloomThreshold;
		bloomIntensity = copy.bloomIntensity;
		BloomCurve = copy.BloomCurve;
		bloomTime = copy.bloomTime;
		MaterialTints = new MaterialTint[copy.MaterialTints.Length];
		for (int i = 0; i < MaterialTints.Length; i++)
		{
			MaterialTints[i] = copy.MaterialTints[i];
		}
	}

	/// <summary>
	/// Samples both gradients at eight evenly spaced times (0, 1/7 … 1) and blends each pair, so
	/// the result has eight keys whatever the inputs' key counts. A t at or past either end returns
	/// a plain copy of that end.
	/// </summary>
	private Gradient LerpGradient(Gradient aGrad, Gradient bGrad, float t, bool useHSB)
	{
		if (t <= 0f)
		{
			return GradientCopy(aGrad);
		}
		if (t >= 1f)
		{
			return GradientCopy(bGrad);
		}
		GradientColorKey[] colorKeys = new GradientColorKey[8];
		GradientAlphaKey[] alphaKeys = new GradientAlphaKey[8];
		for (int i = 0; i < 8; i++)
		{
			float keyTime = (float)i / 7f;
			Color32 color = LerpColour(aGrad.Evaluate(keyTime), bGrad.Evaluate(keyTime), t, useHSB);
			colorKeys[i] = new GradientColorKey(color, keyTime);
			alphaKeys[i] = new GradientAlphaKey(color.a, keyTime);
		}
		Gradient gradient = new Gradient();
		gradient.SetKeys(colorKeys, alphaKeys);
		return gradient;
	}

	/// <summary>
	/// Copies the one gradient without blending. Lerp uses it when only one side has a sky quad.
	/// </summary>
	private Gradient LerpGradient(Gradient grad)
	{
		Gradient gradient = new Gradient();
		gradient.SetKeys(grad.colorKeys, grad.alphaKeys);
		return gradient;
	}

	private bool LerpBool(bool a, bool b, float t)
	{
		if (Mathf.Approximately(t, 0f))
		{
			return a;
		}
		if (Mathf.Approximately(t, 1f))
		{
			return b;
		}
		return a || b;
	}

	/// <summary>
	/// Returns a unless t is approximately 1.
	/// </summary>
	private string LerpString(string a, string b, float t)
	{
		if (Mathf.Approximately(t, 0f))
		{
			return a;
		}
		if (Mathf.Approximately(t, 1f))
		{
			return b;
		}
		return a;
	}

	/// <summary>
	/// With useHSB the colours are blended through HSBColor and converted back; otherwise the
	/// channels blend linearly.
	/// </summary>
	public static Color LerpColour(Color a, Color b, float t, bool useHSB)
	{
		if (useHSB)
		{
			return HSBColor.ToColor(HSBColor.Lerp(new HSBColor(a), new HSBColor(b), t));
		}
		return Color.Lerp(a, b, t);
	}

	/// <summary>
	/// Fog, cloud fog, tints and clear colour use range, while bloom threshold and intensity use
	/// bloomLerp. fogActive, effectName, renderChange, skyBoxMaterial and the bloom curve and time
	/// are not written, so they keep whatever this instance already held.
	/// </summary>
	public void Lerp(EffectsState a, EffectsState b, float range, float bloomLerp, bool useHSB)
	{
		fogColor = LerpColour(a.fogColor, b.fogColor, range, useHSB);
		fogDensity = Mathf.Lerp(a.fogDensity, b.fogDensity, range);
		fogStart = Mathf.Lerp(a.fogStart, b.fogStart, range);
		fogEnd = Mathf.Lerp(a.fogEnd, b.fogEnd, range);
		fog2Color = LerpColour(a.fog2Color, b.fog2Color, range, useHSB);
		fog2Density = Mathf.Lerp(a.fog2Density, b.fog2Density, range);
		fog2Start = Mathf.Lerp(a.fog2Start, b.fog2Start, range);
		fog2End = Mathf.Lerp(a.fog2End, b.fog2End, range);
		cloudFogDensity = Mathf.Lerp(a.cloudFogDensity, b.cloudFogDensity, range);
		cloudFogStart = Mathf.Lerp(a.cloudFogStart, b.cloudFogStart, range);
		cloudFogEnd = Mathf.Lerp(a.cloudFogEnd, b.cloudFogEnd, range);
		// Tints blend only when both arrays have the same length and matching names at each index.
		// On a mismatch the error is logged, and the affected entries keep their previous or
		// default values.
		if (a.MaterialTints.Length == b.MaterialTints.Length)
		{
			if (MaterialTints.Length != a.MaterialTints.Length)
			{
				MaterialTints = new MaterialTint[a.MaterialTints.Length];
			}
			for (int i = 0; i < MaterialTints.Length; i++)
			{
				if (a.MaterialTints[i].Name == b.MaterialTints[i].Name)
				{
					MaterialTints[i].Name = a.MaterialTints[i].Name;
					MaterialTints[i].Color = LerpColour(a.MaterialTints[i].Color, b.MaterialTints[i].Color, range, useHSB);
				}
				else
				{
					Debug.LogError("EffectMan: Material tint lerp mismatch " + a.effectName + "->" + b.effectName);
				}
			}
		}
		else
		{
			Debug.LogError("EffectMan: Material tint array mismatch " + a.effectName + "->" + b.effectName);
		}
		// A sky quad on either side keeps the sky quad for the whole blend. Otherwise the mode
		// switches to b's only when range is exactly 1.
		if (a.backgroundMode == eBackground.SkyQuad || b.backgroundMode == eBackground.SkyQuad)
		{
			backgroundMode = eBackground.SkyQuad;
		}
		else if (range == 1f)
		{
			backgroundMode = b.backgroundMode;
		}
		else
		{
			backgroundMode = a.backgroundMode;
		}
		// Gradients blend only when both sides use a sky quad. If only one side does, that side's
		// gradient is copied unchanged; if neither does, the existing gradient stays.
		if (a.backgroundMode == eBackground.SkyQuad && b.backgroundMode == eBackground.SkyQuad)
		{
			skyQuadGradient = LerpGradient(a.skyQuadGradient, b.skyQuadGradient, range, useHSB);
		}
		else if (a.backgroundMode == eBackground.SkyQuad)
		{
			skyQuadGradient = LerpGradient(a.skyQuadGradient);
		}
		else if (b.backgroundMode == eBackground.SkyQuad)
		{
			skyQuadGradient = LerpGradient(b.skyQuadGradient);
		}
		cameraClearColor = LerpColour(a.cameraClearColor, b.cameraClearColor, range, useHSB);
		bloomThreshold = Mathf.Lerp(a.bloomThreshold, b.bloomThreshold, bloomLerp);
		bloomIntensity = Mathf.Lerp(a.bloomIntensity, b.bloomIntensity, bloomLerp);
	}

	/// <summary>
	/// Resizes tex to a one-pixel-wide column of count pixels when needed and fills it from
	/// gradient time 1 down to 0. Example: with count 32, pixel 0 gets time 1 and pixel 31 gets
	/// time 0. count must be above 1, or the step divides zero by zero.
	/// </summary>
	private static void UpdateGradientTexture(Texture2D tex, Gradient gradient, int count)
	{
		Color[] pixels = new Color[count];
		if (tex.height != count || tex.width != 1)
		{
			tex.Resize(1, count);
		}
		for (int i = 0; i < count; i++)
		{
			pixels[i] = gradient.Evaluate(1f - (float)i / ((float)count - 1f));
		}
		tex.SetPixels(pixels);
		tex.Apply(false);
	}

	/// <summary>
	/// The gradient texture is refreshed in every mode. The mode then sets the main camera's clear
	/// flags, with ClearColor and SkyQuad both using a solid colour, and the sky-gradient object is
	/// active only in SkyQuad mode.
	/// </summary>
	public void ApplySkybox(GameObject skyCameraRoot, Texture2D skyboxGradientTexture)
	{
		UpdateGradientTexture(skyboxGradientTexture, skyQuadGradient, 32);
		switch (backgroundMode)
		{
		case eBackground.ClearColor:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.SolidColor;
			break;
		case eBackground.SkyQuad:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.SolidColor;
			break;
		case eBackground.SkyBox:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.Skybox;
			break;
		case eBackground.SkyCamera:
			SingletonMonoBehaviour<CameraController>.Instance.mainCamera.clearFlags = CameraClearFlags.Depth;
			break;
		}
		if (SingletonMonoBehaviour<CameraController>.Instance.mainCameraSkyGradient != null)
		{
			SingletonMonoBehaviour<CameraController>.Instance.mainCameraSkyGradient.SetActive(backgroundMode == eBackground.SkyQuad);
		}
	}

	/// <summary>
	/// Fog mode is forced to linear, so Unity's built-in fog uses the start and end distances
	/// rather than the density. Bloom gets this state's values only at the HIGH performance level
	/// and is disabled otherwise; a null bloom skips that step.
	/// </summary>
	public void ApplyLerped(GameObject skyCameraRoot, BloomOptimized bloom, Texture2D skyboxGradientTexture)
	{
		MiderelCurvedWorldController curvedWorldController = SingletonMonoBehaviour<CameraController>.Instance.CurvedWorldController;
		curvedWorldController.enableFog = fogActive;
		curvedWorldController.enableFog = fogActive;
		curvedWorldController._V_CW_Fog_Color_GLOBAL = fogColor;
		curvedWorldController._V_CW_Fog_Density_GLOBAL = fogDensity;
		curvedWorldController._V_CW_Fog_Start_GLOBAL = fogStart;
		curvedWorldController._V_CW_Fog_End_GLOBAL = fogEnd;
		curvedWorldController._Fog_2_Color_GLOBAL = fog2Color;
		curvedWorldController._Fog_2_Density_GLOBAL = fog2Density;
		curvedWorldController._Fog_2_Start_GLOBAL = fog2Start;
		curvedWorldController._Fog_2_End_GLOBAL = fog2End;
		curvedWorldController._Cloud_Fog_Density_GLOBAL = cloudFogDensity;
		curvedWorldController._Cloud_Fog_Start_GLOBAL = cloudFogStart;
		curvedWorldController._Cloud_Fog_End_GLOBAL = cloudFogEnd;
		curvedWorldController.UpdateShaderValues();
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
		SingletonMonoBehaviour<CameraController>.Instance.mainCamera.backgroundColor = cameraClearColor;
		if (bloom != null)
		{
			if (SingletonMonoBehaviour<PerformanceDetector>.Instance.performanceLevel == PerformanceDetector.PerformanceLevel.HIGH)
			{
				bloom.enabled = true;
				bloom.threshold = bloomThreshold;
				bloom.intensity = bloomIntensity;
			}
			else
			{
				bloom.enabled = false;
			}
		}
		ApplySkybox(skyCameraRoot, skyboxGradientTexture);
	}
}
