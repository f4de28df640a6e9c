/*
 * Plays the player's feedback effects: landing, jump charge, perfect air jump and board-level
 * effects. Each one is created from a configured data asset and passed to the base manager's
 * Begin, which starts it and tracks it until it reports finished. Landing is driven by the player
 * controller's action callback, subscribed in Start. A Land action picks the grind or ground
 * variant, and heavy or light from the descended height. Starting a board effect first ends every
 * configured board effect. EndOldestEffectUsingPooledPrefabs lets a new effect reclaim a pooled
 * prefab from a running one, and RunValidation checks the threshold table that the board lookup
 * depends on.
 */
using System;
using System.Diagnostics;
using PlayerEffects;
using UnityEngine;
using UnityEngine.Serialization;

// ReSharper disable once CheckNamespace

public class PlayerEffectMgr : PlayerEffects.PlayerEffectMgrBase, ValidationUtility.IValidatable
{
    /// <summary>
    /// One row of the board effect table. Its Effect applies from MinLevel up to just below the
    /// next row's MinLevel, so rows must be in strictly increasing MinLevel order.
    /// </summary>
    [Serializable]
    public class BoardMultuplier
    {
        public int MinLevel;
        public PlayerEffectData Effect;
    }

    [SerializeField]
    private bool m_DebugLoggingEnabled;

    [SerializeField]
    [FormerlySerializedAs("PrefabPool")]
    private PrefabPool m_PrefabPool;

    /// <summary>
    /// A landing whose DescendedHeight is at least this value counts as heavy. A height exactly
    /// equal to it is heavy.
    /// </summary>
    [Header("Hit Ground")]
    [SerializeField]
    [FormerlySerializedAs("HitGroundHeavyMinHeight")]
    private float m_HitGroundHeavyMinHeight;

    [SerializeField]
    [FormerlySerializedAs("HitGroundLight")]
    private PlayerEffectData m_HitGroundLight;

    [SerializeField]
    [FormerlySerializedAs("HitGroundHeavy")]
    private PlayerEffectData m_HitGroundHeavy;

    [SerializeField]
    [FormerlySerializedAs("HitGrindLight")]
    private PlayerEffectData m_HitGrindLight;

    [SerializeField]
    [FormerlySerializedAs("HitGrindHeavy")]
    private PlayerEffectData m_HitGrindHeavy;

    [Header("Jump")]
    [SerializeField]
    [FormerlySerializedAs("JumpCharge")]
    private PlayerEffectData m_JumpCharge;

    [SerializeField]
    private PlayerEffectData m_JumpChargePerk;

    [SerializeField]
    private PlayerEffectData m_PerfectAirJump;

    [Header("Board Effects")]
    [SerializeField]
    private BoardMultuplier[] m_BoardMultiplierEffects;

    /// <summary>
    /// The jump-charge instance that is currently running, or null. BeginJumpChargeMax starts one
    /// only while this is null, and EndJumpChargeMax clears it, so repeated begin calls don't stack
    /// charge effects.
    /// </summary>
    private IPlayerEffectInstance m_JumpChargeEffect;

	public PrefabPool PrefabPool
	{
		get
		{
			return this.m_PrefabPool;
		}
	}

	public void InitialisePools()
	{
		this.PrefabPool.InitialisePools();
	}

	//Remove for consumer builds...
	[Conditional("PLAYERFX_LOGS_ALLOWED")]
	public void Log(string aLog, UnityEngine.Object aObject=null)
	{
		// Calls to Log are compiled out unless PLAYERFX_LOGS_ALLOWED is defined. Where they
		// remain, this inspector flag still gates the output.
		if (false == this.m_DebugLoggingEnabled) { return; }
		MoonBugHelper.Log(string.Format("PlayerEffectMgr::{0}", aLog), aObject);
	}

    protected override void Begin(IPlayerEffectInstance aEffect)
    {
        base.Begin(aEffect);
    }

    [ContextMenu("Hit ground Heavy")]
    public void BeginHitGroundHeavy()
    {
        // Each call creates a fresh instance, so overlapping landings each get their own effect.
        // The ContextMenu entries let these be fired from the inspector.
        this.Begin(this.m_HitGroundHeavy.CreateEffectInstance());
    }

    [ContextMenu("Hit ground Light")]
    public void BeginHitGroundLight()
    {
        this.Begin(this.m_HitGroundLight.CreateEffectInstance());
    }

    [ContextMenu("Hit grind light")]
    public void BeginHitGrindLight()
    {
        this.Begin(this.m_HitGrindLight.CreateEffectInstance());
    }

    [ContextMenu("Hit grind heavy")]
    public void BeginHitGrindHeavy()
    {
        this.Begin(this.m_HitGrindHeavy.CreateEffectInstance());
    }

    public void BeginBoardMultiplier(int aBoardLevel)
    {
        // Ending first means a change of board level replaces the running board effect instead of
        // adding a second one.
        this.EndBoardMultiplier();

        // Defaults to the last row, which is used when no row's MinLevel exceeds the level. With
        // MinLevels 0, 5, 10, level 7 breaks at row 2 and gives index 1. Level 12 never breaks and
        // keeps index 2. Level -1 breaks at row 0 and gives -1, so nothing starts; an empty table
        // also gives -1.
        int index = this.m_BoardMultiplierEffects.Length - 1;

        // Work out the index
        for (int loop = 0; loop < this.m_BoardMultiplierEffects.Length; loop++)
        {
            if (this.m_BoardMultiplierEffects[loop].MinLevel > aBoardLevel)
            {
                index = loop - 1;
                break;
            }
        }

        if (index >= 0)
        {
            IPlayerEffectInstance effect = null;
            // A failing creation is logged rather than propagated, and effect stays null so
            // nothing begins. For example, the particle instance throws when the pool can't supply
            // its prefab even after recycling.
            try
            {
                effect = this.m_BoardMultiplierEffects[index].Effect.CreateEffectInstance();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }

            if (effect != null)
            {
                this.Begin(effect);
            }
        }
    }

    public void EndBoardMultiplier()
    {
        for (int loop = 0; loop < this.m_BoardMultiplierEffects.Length; loop++)
        {
            // Ends by data asset, so every tracked instance made from any row's data is ended, not
            // only the one started last.
            this.EndEffect(this.m_BoardMultiplierEffects[loop].Effect, true);
        }
    }

    [ContextMenu("Jump Charge Max")]
    public void BeginJumpChargeMax()
    {
        if (this.m_JumpChargeEffect == null)
        {
            // The perk is checked once, when the charge starts. A perk change during the charge
            // keeps the instance already running.
            if (SingletonMonoBehaviour<PerkController>.Instance.IsPerkActive(typeof(Perk_WorldRecord)))
            {
                this.m_JumpChargeEffect = m_JumpChargePerk.CreateEffectInstance();
            }
            else
            {
                this.m_JumpChargeEffect = this.m_JumpCharge.CreateEffectInstance();
            }
            this.Begin(this.m_JumpChargeEffect);
        }
    }

    public void EndJumpChargeMax(bool aForceImmediate)
    {
        if (this.m_JumpChargeEffect != null)
        {
            // The instance stays in the base manager's list after this call and is removed once
            // its UpdateEffect reports done.
            this.m_JumpChargeEffect.EndEffect(aForceImmediate);
            this.m_JumpChargeEffect = null;
        }
    }



    [ContextMenu("Perfect Air Jump")]
    public void BeginPerfectAirJump()
    {
        if (this.m_PerfectAirJump != null)
        {
            this.Begin(this.m_PerfectAirJump.CreateEffectInstance());
        }
    }

    public void Start()
    {
        // Requires the PlayerController singleton to exist by the time this Start runs.
        SingletonMonoBehaviour<PlayerController>.Instance.CharacterActionCallback += this.OnCharacterAction;
    }

    private void OnCharacterAction(PlayerController.eAction aAction)
    {
        switch (aAction)
        {
            case PlayerController.eAction.Land:
            {
                // With a threshold of 2, a descended height of 2.0 is heavy and 1.9 is light. The
                // grind animation prefix then chooses the grind pair over the ground pair.
                var isHeavy = SingletonMonoBehaviour<PlayerController>.Instance.DescendedHeight >= this.m_HitGroundHeavyMinHeight;
                if (SingletonMonoBehaviour<PlayerController>.Instance.AnimationPrefix == PlayerController.eAnimationPrefix.Grind)
                {
                    if (isHeavy)
                    {
                        this.BeginHitGrindHeavy();
                    }
                    else
                    {
                        this.BeginHitGrindLight();
                    }
                }
                else
                {
                    if (isHeavy)
                    {
                        this.BeginHitGroundHeavy();
                    }
                    else
                    {
                        this.BeginHitGroundLight();
                    }
                }
            }
                break;
            default:
                break;
        }
    }

    public bool EndOldestEffectUsingPooledPrefabs(GameObject[] aPrefabs, bool aImmediate)
    {
        IPlayerEffectInstance oldestEffect = null;
        var GotIt = false;
        // The list is kept in Begin order, so the first match is the oldest tracked instance. Only
        // instances implementing IPrefabPoolUsageQuery are considered.
        for (var loop = this.GetEffectInstanceEnumerator(); loop.MoveNext();)
        {
            var effectQ = loop.Current as IPrefabPoolUsageQuery;
            if (null != effectQ)
            {
                if (effectQ.UsingPooledPrefabs(aPrefabs))
                {
                    GotIt = true;
                    oldestEffect = loop.Current;
                    break;
                }
            }
        }

        if (false == GotIt)
        {
            return false;
        }

        // When ending immediately, CheckForFinished runs now so the instance's DoDestroy can
        // return its pooled object before the caller retries the pool. Otherwise the return would
        // wait for the next Update.
        oldestEffect.EndEffect(aImmediate);
        if (aImmediate)
        {
            this.CheckForFinished();
        }

        return true;
    }

    public void RunValidation()
    {
        // Check board level thresholds
        int lastLevel = -1;
        for (int loop = 0; loop < this.m_BoardMultiplierEffects.Length; loop++)
        {
            // MinLevel must strictly increase and start at 0 or more, so duplicates fail. For
            // example, 0, 5, 5 throws at the third row. BeginBoardMultiplier's first-greater
            // search relies on this order.
            if (lastLevel >= this.m_BoardMultiplierEffects[loop].MinLevel)
            {
                throw new ValidationException("Thresholds are not in assending order", this.gameObject);
            }

            lastLevel = this.m_BoardMultiplierEffects[loop].MinLevel;
        }
    }

}//class
