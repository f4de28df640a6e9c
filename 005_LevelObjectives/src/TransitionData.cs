///
/// <summary>
/// TransitionData - property handling
/// </summary>
/// 
using UnityEngine;

[System.Serializable]
public class TransitionData {
	// store length of transition - alpha blend period during which fogblend is processed
	public float lengthMeters;
	public AnimationCurve transitionCurve;
};
