using PlayerEffects;
using UnityEngine;

//Do not edit auto generated file
[CreateAssetMenu(menuName = "PlayerEffects/PlayerParticleEffectData")]
public class PlayerParticleEffectData : PlayerEffectData
{
	[Header("Particles")]
	public ParticleSystem ParticlePrefab;
	public string TargetTransformAnchorName;

	[Header("Shake")]
	public float CameraShakeTime;

	//Do not edit auto generated code for function CreateEffectInstance
	//Instead of editing the code below, please edit the template code to modify it's behaviour.
	//Template code file: ParticleEffect.EffectData.CreateEffectInstance.cs.template
	#region Template generated code
	public override PlayerEffects.IPlayerEffectInstance CreateEffectInstance()
	{
		return new PlayerParticleEffectInstance(this);
	}
	#endregion//Template generated code
}
