/*
 * Pools particle systems per named effect and plays them at a world point or attached to a
 * transform. Awake instantiates poolInstances copies of each configured system under a shared root
 * object, stopped and inactive. TakeFromPool picks an idle instance, or recycles a playing one,
 * and records it as active. Update returns systems that have finished, and StopAllParticles
 * returns every active one. Destroyed instances are purged from both lists before each use.
 * RunValidation rejects entries with no system, with play-on-awake set, or with a
 * CFX_AutoDestructShuriken component.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class TrackParticleMgr : SingletonMonoBehaviour<TrackParticleMgr>, ValidationUtility.IValidatable
{

    [SerializeField]
    List<PfxData> pfxListData = new List<PfxData>();

    /// <summary>
    /// Raised with the effect name after each successful play.
    /// </summary>
    public event PlayedParticles OnPlayParticles;


    Dictionary<string, PfxPool> m_Pools;
    List<ParticleSystem> m_ActiveSystems;
    Transform m_Root;

    /// <summary>
    /// The root is created on first use, and created again if it has been destroyed.
    /// </summary>
    Transform GetRoot()
    {
        if (m_Root == null)
        {
            m_Root = new GameObject("Particles").transform;
        }
        return m_Root;
    }

    
    public List<string> GetParticleNames()
    {
        var names = new List<string>();
        for (int a = 0; a < pfxListData.Count; a++)
        {
            names.Add(pfxListData[a].name);
        }
        return names;
    }

    public override void Awake()
    {
        base.Awake();

        m_Pools = new Dictionary<string, PfxPool>();
        m_ActiveSystems = new List<ParticleSystem>();
        for (int i = 0; i < pfxListData.Count; i++)
        {
            PfxData pfxData = pfxListData[i];
            PfxPool item = new PfxPool();
            item.name = pfxData.name;
            item.pool = new List<ParticleSystem>();
            // The prefab's own local rotation is kept and applied on top of the requested rotation
            // at each play.
            item.offsetRotation = pfxData.system.transform.localRotation.eulerAngles;
            for (int j = 0; j < pfxData.poolInstances; j++)
            {
                GameObject gameObject = Instantiate(pfxData.system.gameObject);
                gameObject.name = item.name;
                gameObject.transform.parent = GetRoot();
                ParticleSystem component = gameObject.GetComponent<ParticleSystem>();
                item.pool.Add(component);
                component.Stop(true);
                component.gameObject.SetActive(false);
            }
            // A duplicate effect name makes Dictionary.Add throw.
            m_Pools.Add(pfxData.name, item);
        }
    }

    public void StopAllParticles()
    {
        PurgeDestroyed();
        // Walked backwards because ReturnToPool removes entries from this list.
        for (int i = m_ActiveSystems.Count - 1; i >= 0; i--)
        {
            ReturnToPool(m_ActiveSystems[i], true);
        }
    }

    public bool PlayAtPoint(string particleName, Vector3 position, Quaternion rotation)
    {
        PfxPool poolData;
        ParticleSystem particleSystem = TakeFromPool(particleName, out poolData);
        if (!particleSystem)
        {
            return false;
        }
        particleSystem.transform.position = position;
        particleSystem.transform.rotation = rotation * Quaternion.Euler(poolData.offsetRotation);
        StartEffect(particleSystem);
        if (OnPlayParticles != null)
        {
            OnPlayParticles(particleName);
        }
        return true;
    }

    /// <summary>
    /// pos is set as a world position after parenting, so the effect starts where asked and then
    /// follows the parent.
    /// </summary>
    public bool PlayOnTransform(string particleName, Transform parent, Vector3 pos, Quaternion rot)
    {
        PfxPool poolData;
        ParticleSystem particleSystem = TakeFromPool(particleName, out poolData);
        if (!particleSystem)
        {
            return false;
        }
        Transform transform = particleSystem.transform;
        transform.parent = parent;
        transform.position = pos;
        transform.rotation = rot * Quaternion.Euler(poolData.offsetRotation);
        StartEffect(particleSystem);
        if (OnPlayParticles != null)
        {
            OnPlayParticles(particleName);
        }
        return true;
    }

    /// <summary>
    /// Stopping first makes a recycled system restart from scratch, and the object is activated
    /// before Play so the play takes effect.
    /// </summary>
    void StartEffect(ParticleSystem objPfx)
    {
        objPfx.Stop(true);
        objPfx.gameObject.SetActive(true);
        objPfx.Play(true);
    }

    /// <summary>
    /// Returns null when the name is unknown (poolData is then null too) or the pool is empty. If
    /// every instance is playing, the system stolen is this pool's first entry in m_ActiveSystems,
    /// the earliest started, since plays are appended. For example, with a pool of 2 where A
    /// started before B, A is stopped, returned and re-added at the end.
    /// </summary>
    public ParticleSystem TakeFromPool(string particleName, out PfxPool poolData)
    {
        PurgeDestroyed();
        if (m_Pools.TryGetValue(particleName, out poolData))
        {
            ParticleSystem particleSystem = null;
            for (int i = 0; i < poolData.pool.Count; i++)
            {
                if (!poolData.pool[i].isPlaying)
                {
                    particleSystem = poolData.pool[i];
                    break;
                }
            }
            if (particleSystem == null)
            {
                if (poolData.pool.Count > 0)
                {
                    particleSystem = poolData.pool[0];
                    for (int i = 0; i < m_ActiveSystems.Count; i++)
                    {
                        if (poolData.pool.Contains(m_ActiveSystems[i]))
                        {
                            particleSystem = m_ActiveSystems[i];
                            break;
                        }
                    }
                    ReturnToPool(particleSystem, true);
                }
                else
                {
                    return null;
                }
            }
            m_ActiveSystems.Add(particleSystem);
            return particleSystem;
        }
        return null;
    }

    /// <summary>
    /// The transform is reset and moved back under the root, so an effect attached by
    /// PlayOnTransform stops following its parent.
    /// </summary>
    void ReturnToPool(ParticleSystem objPfx, bool stopEffect)
    {
        if (stopEffect)
        {
            objPfx.Stop(true);
        }
        objPfx.gameObject.SetActive(false);
        Transform transform = objPfx.transform;
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;
        transform.parent = GetRoot();
        m_ActiveSystems.Remove(objPfx);
    }

    /// <summary>
    /// Unity's null comparison is true for destroyed objects, such as an effect destroyed together
    /// with a parent it was attached to.
    /// </summary>
    void PurgeDestroyed()
    {
        m_ActiveSystems.RemoveAll(ps => ps == null);
        foreach (PfxPool pfxPool in m_Pools.Values)
        {
            pfxPool.pool.RemoveAll(ps => ps == null);
        }
    }


    void Update()
    {
        PurgeDestroyed();
        for (int i = m_ActiveSystems.Count - 1; i >= 0; i--)
        {
            ParticleSystem particleSystem = m_ActiveSystems[i];
            // Finished systems are returned without a Stop call, since IsAlive(true) already
            // counts child systems as done.
            if (particleSystem.gameObject.activeSelf && !particleSystem.IsAlive(true))
            {
                ReturnToPool(particleSystem, false);
            }
        }
    }

    public static void DrawGizmoParticlePlaceholder(string particleName, Transform target, bool selected)
    {
        if (target == null)
        {
            return;
        }
    }

    /// <summary>
    /// Throws on the first invalid entry, so later entries are not checked in that run.
    /// </summary>
    public void RunValidation()
    {
        for (int i = 0; i < pfxListData.Count; i++)
        {
            PfxData particleEffect = pfxListData[i];
            if (particleEffect.system == null)
            {
                throw new ValidationException("No particle system attached for particle effect '" + particleEffect.name, gameObject);
            }
            if (particleEffect.system.playOnAwake)
            {
                throw new ValidationException("Particle effect named '" + particleEffect.name + "' is set to play on awake. Track particles are instantiated in reverse so this won't work. _TODOLATER_ - just disable the game object in awake and enable it when we play it.", particleEffect.system.gameObject);
            }
            if (particleEffect.system.GetComponentsInChildren<CFX_AutoDestructShuriken>(true).Length > 0)
            {
                throw new ValidationException("Particle effect named '" + particleEffect.name + "' have an 'AutoDestructShuriken' which breaks pooling. Please remove the 'AutoDestructShuriken' component and note the disable action in the CFX particle", particleEffect.system.gameObject);
            }
        }
    }

    [System.Serializable]
    public class PfxData
    {
        public string name;
        public ParticleSystem system;
        /// <summary>
        /// Number of copies made in Awake, which is also the most that can play at once.
        /// </summary>
        public int poolInstances;
    }

    [System.Serializable]
    public class PfxPool
    {
        public string name;
        public Vector3 offsetRotation;
        [HideInInspector]
        public List<ParticleSystem> pool;
    }

    /// <summary>
    /// Signature of OnPlayParticles; receives the played effect's name.
    /// </summary>
    public delegate void PlayedParticles(string p0);
}
