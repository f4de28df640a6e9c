/*
 * Game-side pickup manager that maps each configured pickup definition type to an ePickups value
 * and offers enum-keyed wrappers over the base manager's lookup, activation and pause calls. The
 * first instance to run Awake becomes the static Instance and subscribes to the base state-change
 * event. Start then builds the type maps and hooks level start and end, which switch the component
 * on and off. Each state change is passed to the player, then to general listeners, then to
 * listeners registered for that pickup's value. Coins are kept in a list through RegisterCoin and
 * DeregisterCoin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


using PickupLimits;

public class PickupManager : BrivaRo.PickupManager.FFPickupManager
{
	// Public Events / Delegates
	public delegate void PickupStateChanged( ePickups p, bool activated );

	// Protected
	protected static PickupManager m_Instance;
	protected GameObject m_GameObject;
	protected Transform m_Transform;

	// Static
    public static PickupManager Instance { get { return m_Instance; } }

	[Header("~ Coin Glow Control ~")]
	[SerializeField] public float m_MinCoinGlowScale = 0.5f;
	[SerializeField] public float m_MaxCoinGlowScale = 1.1f;
	[SerializeField] public float m_MinCoinGlowDist = 5; // zero is dist for max scale
	[SerializeField] public float m_MaxCoinGlowDistance = 60;// max dist for coin glow

	[Header("~ Pickup Global ~")]
	public float m_PickupYOffset = 0.75f;
    [SerializeField][Header("~ Placeholder Pickups ~")]
    private float m_PlaceholderPickupSelectionRange = 120;
    public float PlaceholderPickupSelectionRange { get { return m_PlaceholderPickupSelectionRange; } }
		
	int _pistonCount;
	Dictionary<ePickups, Type> _enumTypes;
	Dictionary<Type, ePickups> _typeEnums;
	List<CoinPickup> _coins = new List<CoinPickup>();
	PickupStateChanged _pickupEvent;
	
	PickupStateChanged[] _pickupEvents = new PickupStateChanged[27];

    // MonoBehaviour

    protected override void Start()
    {
        base.Start();

		InitializePickupMap();

        SingletonMonoBehaviour<GameController>.Instance.OnLevelWillStart += OnLevelWillStart;
        SingletonMonoBehaviour<GameController>.Instance.OnLevelDidEnd += OnLevelDidEnd;

        // Stays disabled until OnLevelWillStart and is switched off again at OnLevelDidEnd.
        enabled = false;
    }

	public void Awake()
	{
		// Only the first instance sets the static Instance and subscribes to state changes; any
		// later one logs a warning and stays unhooked.
		if( null != m_Instance && this != m_Instance )
		{
			Debug.LogWarning(string.Format("{0} already exists!  You probably have more than one in a scene (it has to work across all).", this.GetType().Name));
			return;
		}

        m_Instance = this;

		m_Transform = this.transform;
		m_GameObject = this.gameObject;
           
        GUI.enabled = false;

		base.OnPickupStateChanged += HandlePickupStateChanged;
	}
	
	/// <summary>
	/// Derives each enum value from the definition asset's name minus the _PickupDef suffix, so
	/// Skateboard_PickupDef becomes ePickups.Skateboard. A name that doesn't parse is logged and
	/// skipped, and a definition type seen twice keeps its first value.
	/// </summary>
	private void InitializePickupMap()
	{
		_typeEnums = new Dictionary<Type, ePickups>(_pickups.Length);
		for(int i = 0; i < _pickups.Length; i++)
		{
			string name = _pickups[i].DataReference.Name.Replace("_PickupDef", string.Empty);

			try 
			{
				ePickups p = (ePickups)Enum.Parse(typeof(ePickups), name);
				Type t = _pickups[i].DataReference.GetType();
				if(!_typeEnums.ContainsKey(t)) 
					_typeEnums.Add(t, p);
			}
			catch(Exception e)
			{
				Debug.LogError("Could not initialize pickup: " + name + " due to Exception: " + e, _pickups[i].DataReference);
			}
		}
		
		// The reverse map is built from the forward one, so each enum value must belong to only
		// one definition type; Dictionary.Add throws on a repeated key.
		_enumTypes = new Dictionary<ePickups, Type>();
		foreach(KeyValuePair<Type, ePickups> pair in _typeEnums)
		{
			_enumTypes.Add(pair.Value, pair.Key);
		}
	}
	
	/// <summary>
	/// Every enum-keyed wrapper below goes through this, so they all throw for a value that no
	/// configured definition produced, and before Start has built the maps the lookup itself fails.
	/// </summary>
	public Type PickupToType(ePickups e)
	{
		Type t;
		if(_enumTypes.TryGetValue(e, out t)) return t;
		throw new Exception("Pickup not initialized: " + e);
	}
	
	public ePickups TypeToPickup(Type t)
	{
		ePickups p;
		if(_typeEnums.TryGetValue(t, out p)) return p;
		throw new Exception("Pickup not initialized: " + t);
	}
	
	internal BrivaRo.PickupManager.FFPickupData GetPickup(ePickups pickup)
	{
		return base.GetPickup(PickupToType(pickup));
	}

	public float GetUpgradedDuration(BrivaRo.PickupManager.FFPickupData pickup)
	{
		BrivaRo.PickupManager.FFPickupDefinitionUpgradeBase upgrade = pickup.DataReference.GetCurrentUpgradeLevel();
		// Base upgrade duration times the outfit power for this pickup: a 10 second duration with
		// power 1.5 lasts 15 seconds.
		return upgrade.m_Duration * OutfitPowerManager.Instance.PickupPower( TypeToPickup(pickup.DataReference.GetType()) );
	}

	public void RegisterCoin(CoinPickup c)
	{
		_coins.Add(c);
		// Newly registered coins start with football mode off.
		c.SetFootballMode(false);
	}

	public void DeregisterCoin(CoinPickup c)
	{
		_coins.Remove(c);
	}

	public BrivaRo.PickupManager.FFActivePickup GetActivePickupHandler(ePickups pickup)
	{
		return base.GetActivePickup(PickupToType(pickup));
	}
	
	public void PausePickup(ePickups p, bool value)
	{
		base.PausePickup(PickupToType(p), value);
	}

	public bool PickupPaused(ePickups p)
	{
		return base.PickupPaused(PickupToType(p));
	}

	/// <summary>
	/// Pauses or resumes every currently active pickup.
	/// </summary>
	public void PausePickups(bool pause, bool forceNormalSpeed = false)
	{
		if(_activePickups.Count > 0)
		{
			for( int i = 0; i < _activePickups.Count; i++ )
			{
				_activePickups[i].Pause(pause);
			}
		}
	}

	public BrivaRo.PickupManager.FFActivePickup OnPickup(BrivaRo.PickupManager.FFPickupModel model, string debugName, bool collected)
    {
        Type type = (model.ModelType).GetType();

		return OnPickup(model, type, collected);
	}

	public override BrivaRo.PickupManager.FFActivePickup OnPickup(BrivaRo.PickupManager.FFPickupModel model, Type type, bool collected)
	{
		//Guard against pickups being in the args, but not being configured for this game
		BrivaRo.PickupManager.FFPickupData p = base.GetPickup(type);
		if(p == null)
		{
			return null;
		}

		return base.OnPickup(model, type, collected);
    }

	/// <summary>
	/// Activates the pickup directly through the base manager. For the skateboard, the new active
	/// pickup's cooldown is then scaled by the outfit power.
	/// </summary>
	BrivaRo.PickupManager.FFActivePickup OnPickup(ePickups pickup, PickupBase model, float xAxisRotation, bool activate, float yOffset)
	{
		Type t = PickupToType(pickup);
		BrivaRo.PickupManager.FFActivePickup activePickup = base.ActivatePickup(base.GetPickup(t));

		
		// Reduce skateboard cooldown if power allows that
		if(pickup == ePickups.Skateboard)
		{
			activePickup.ScaleCooldown( OutfitPowerManager.Instance.SkateboardCooldownPower() );
		}
		
		return activePickup;
	}

	public override void ClearPickups()
	{
		base.ClearPickups();
	}

	public bool IsPickupEnabled(ePickups pickup)
	{
		return base.HasActivePickup(PickupToType(pickup));
	}


	public void AddPickupEventDelegate(ePickups eventPickup, PickupStateChanged pickupEvent)
	{
		// Delegates added here by enum are invoked only on state changes of that pickup; the
		// untyped list below is raised for every pickup.
		_pickupEvents[(int)eventPickup] += pickupEvent;
	}

	public void RemovePickupEventDelegate(ePickups eventPickup, PickupStateChanged pickupEvent)
	{
		_pickupEvents[(int)eventPickup] -= pickupEvent;
	}

	public void AddPickupEventDelegate( PickupStateChanged pickupEvent)
	{
		_pickupEvent += pickupEvent;
	}

	public void RemovePickupEventDelegate( PickupStateChanged pickupEvent)
	{
		_pickupEvent -= pickupEvent;
    }

	/// <summary>
	/// Order matters to listeners: the player controller hears of the change first, then general
	/// delegates, then those registered for this pickup's value. An unmapped type throws in
	/// TypeToPickup before any of them run.
	/// </summary>
	void HandlePickupStateChanged(BrivaRo.PickupManager.FFActivePickup pickup, bool activate)
	{
		ePickups pickupType = TypeToPickup(pickup.GetPickupType());
		SingletonMonoBehaviour<PlayerController>.Instance.CollectPickup( pickupType, activate );

		if( _pickupEvent != null )
			_pickupEvent(pickupType, activate);

		// The per-pickup delegates are indexed by the enum's integer value.
		PickupStateChanged typedEvent = _pickupEvents[(int)pickupType];
		if( typedEvent != null )
			typedEvent(pickupType, activate);

	}

	protected override int GetUpgradeLevelFromStorage(BrivaRo.PickupManager.FFPickupData pickup)
	{
		int storedData = 0;

		// The upgrade level is read from a user setting whose key is built from the definition's
		// name.
		SingletonMonoBehaviour<User>.Instance.GetSetting(string.Format("PickupUnbrella ({0})", pickup.DataReference.Name), out storedData);

		return storedData;
	}

	void OnLevelWillStart()
	{
		enabled = true;
	}

	void OnLevelDidEnd()
	{
		enabled = false;
	}

}
