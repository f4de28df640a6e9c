using System;
using PlayerEffects;
using UnityEngine;

//Can be regenerated to update code from the template, if data ScriptableObject has been edited.
public class PlayerParticleEffectInstance : IPlayerEffectInstance, IPrefabPoolUsageQuery
{
	private enum EStates
	{
		NONE,
		AWAITING_END,
		END_UPDATE,
		DESTROY
	}

	private PlayerParticleEffectData m_Data;
	private AssetToken m_ParticleToken;
	private ParticleSystem m_ParticleSystem;
	private bool m_CameraEffectDone;

	private EStates m_State;

	public PlayerParticleEffectInstance(PlayerParticleEffectData aData)
	{
		m_Data = aData;

		var mgr = SingletonMonoBehaviour<PlayerController>.Instance.m_PlayerEffectsMgr;
		m_ParticleToken = mgr.PrefabPool.TakePrefabInstance(this.m_Data.ParticlePrefab.gameObject);
		// No instance was available, so recycle one in use then retry the pool
		m_State = EStates.NONE;
		if(null == m_ParticleToken)
		{
			var recyclePrefabs = new GameObject[1] { this.m_Data.ParticlePrefab.gameObject };
			mgr.EndOldestEffectUsingPooledPrefabs(recyclePrefabs, true);
			m_ParticleToken = mgr.PrefabPool.TakePrefabInstance(this.m_Data.ParticlePrefab.gameObject);
			if (null == m_ParticleToken)
			{
				throw new Exception(string.Format("PlayerParticleEffectInstance: Unable to retrieve prefab {0} from pool even after recycling a prefab in use!", m_Data.ParticlePrefab.name));
			}
		}

        Transform targetTransform = CharacterManager_Valteria.Instance.m_AnchorMgr.GetAnchor(m_Data.TargetTransformAnchorName);

        m_ParticleSystem = m_ParticleToken.GetCachedComponent<ParticleSystem>();

        if (!m_ParticleSystem.playOnAwake)
        {
            Debug.LogWarning("ParticleEffect: 'PlayOnAwake' is disabled! For: " + m_Data.name, m_ParticleToken.assetGameObject);
        }

        m_ParticleToken.assetTransform.parent = targetTransform;
        m_ParticleToken.assetTransform.localPosition = Vector3.zero;
        m_ParticleToken.assetTransform.localRotation = Quaternion.identity;
        m_CameraEffectDone = false;
	}

	public PlayerEffects.PlayerEffectData DataBase { get {return m_Data;}}


	// Do not edit auto generated function BeginEffect
	#region Template generated code
	public void BeginEffect()
	{
		// Begin particle(s)
		m_State = EStates.AWAITING_END;
		m_ParticleToken.assetGameObject.SetActive(true);

		// Start shake
		if (m_Data.CameraShakeTime > 0.0f)
		{
			// PerformShake can only run for a maximum time defined in the Camera. Long term this should be changed to allow override PerformShake maximum if we need the camera shake to run longer.
			SingletonMonoBehaviour<CameraController>.Instance.CurrentBehaviour.PerformShake( m_Data.CameraShakeTime );
		}
	}//function BeginEffect
	#endregion//Template generated code

	// Do not edit auto generated function EndEffect
	#region Template generated code
	public void EndEffect(bool aImmediate)
	{
		m_ParticleSystem.Stop(true);

		if (aImmediate)
		{
			// Go straight to destroy
			m_State = EStates.DESTROY;
			return;
		}

		m_State = EStates.END_UPDATE;
	}//function EndEffect
	#endregion//Template generated code

	// Do not edit auto generated function UpdateEffect
	#region Template generated code
	public bool UpdateEffect()
	{
		switch (m_State)
		{
			case EStates.END_UPDATE:
			{
				if (false == m_ParticleSystem.IsAlive(true))
				{
					m_State = EStates.DESTROY;
				}
			}
				break;
		}

		return m_State == EStates.DESTROY;
	}//function UpdateEffect
	#endregion//Template generated code

	// Do not edit auto generated function DoDestroy
	#region Template generated code
	public void DoDestroy()
	{
		m_ParticleSystem.Stop(true);
		m_ParticleToken.Return();
		m_ParticleSystem = null;
		m_ParticleToken = null;
	}//function DoDestroy

	public bool UsingPooledPrefabs(GameObject[] toTest)
	{
		var aToTest = toTest;
		int len = aToTest.Length;
		for(int loop = 0; loop < len; loop++)
		{
			if(aToTest[loop] == m_Data.ParticlePrefab.gameObject)
			{
				return true;
			}
		}
		return false;
	}
	#endregion//Template generated code
}
