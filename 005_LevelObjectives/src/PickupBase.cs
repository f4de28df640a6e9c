/*
 * A collectable pickup that registers with the pickup manager's collection and the pickup limiter
 * each time it is enabled, and leaves the collection when disabled. Its behaviour flags decide
 * whether it can be collected and whether collecting deactivates it. OnPickupEvent listeners run
 * after that. Attract pulls it toward a point with steadily rising speed, starting only after a
 * delay set through delayStart.
 */
using UnityEngine;

public class PickupBase : BrivaRo.PickupManager.FFPickupModel, ValidationUtility.IValidatable
{
	// Public
	[EnumFlags(typeof(eBehaviour))]
	public eBehaviour m_BehaviourFlags;
	
	[HideInInspector]
	public bool m_AttractMagnet;
	[HideInInspector]
	public bool m_AttractDoubleJump;
	
	// Public Events
	public event System.Action<PickupBase> OnPickupEvent;
												
	// Private
	private float m_CurrentMoveSpeed;
	private float currentDelay;
	private float m_Delay;
	
	// Static
	private static Vector3 diff = Vector3.zero;
	private static float moveAmount = 0;
	private static float moveDistance = 0;

	// MonoBehaviour

	public float delayStart{set{ m_Delay = value; currentDelay = 0.0f; if(m_Delay  < 0) m_Delay = 0.0f;}}

	public override void Awake()
	{
		base.Awake();
	}

	public override void OnEnable()
	{
		base.OnEnable();
			
		m_AttractMagnet         = false;
		m_AttractDoubleJump     = false;
		m_CurrentMoveSpeed      = 0.0f;
		currentDelay            = 0.0f;
		m_Delay                 = 0.0f;

		// Registration happens on every enable; the limiter counts an item re-enabled from the
		// pool only once.
		PickupManager.Instance.CollectionRegisterPickup(this);
		PickupLimits.PickupLimiter.Instance.RegisterPickup(this);
	}

	public virtual void OnDisable()
	{
		PickupManager.Instance.CollectionReleasePickup(this);
	}

	// Pickup

	public override void OnPickup()
	{
		base.OnPickup();

		// Unless DontDisableOnCollect is set, collecting deactivates the object, which in turn
		// runs OnDisable and releases it from the collection.
		if(((this.m_BehaviourFlags & eBehaviour.DontDisableOnCollect) != eBehaviour.DontDisableOnCollect))
		{
			this.gameObject.SetActive(false);
		}

		if( OnPickupEvent != null )
			OnPickupEvent( this );
	}

	public override bool CanPickup()
	{
		if((this.m_BehaviourFlags & eBehaviour.IgnoredByPickup) == eBehaviour.IgnoredByPickup)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Meant to be called each frame. Speed grows by intitialMove per second, and each frame moves
	/// speed times frame time: with intitialMove 20 and 0.1 s frames, speed is 2 then 4, moving 0.2
	/// then 0.4. The static diff, moveAmount and moveDistance are scratch values shared by all
	/// instances.
	/// </summary>
	public void Attract(Vector3 attractPosition, float intitialMove)
	{
		if(currentDelay < m_Delay)
		{
			currentDelay += Time.deltaTime;
			return;
		}

		moveDistance = Vector3.Distance(attractPosition, m_CachedTransform.position);
		
		m_CurrentMoveSpeed += intitialMove * Time.deltaTime;
		
		moveAmount = m_CurrentMoveSpeed * Time.deltaTime;

		// Snaps onto the target when this frame's step would pass it, so the pickup never
		// overshoots.
		if(moveAmount > moveDistance)
		{
			m_CachedTransform.position = attractPosition;
		}
		else
		{		
			diff = attractPosition - m_CachedTransform.position;
			diff.Normalize();
			m_CachedTransform.position += diff * moveAmount;
		}
	}

    public virtual void RunValidation()
    {
        ValidationUtility.CheckMissingMeshes(gameObject);
    }

    [System.Flags]
	public enum eBehaviour
	{
		IgnoredByMagnet      =   1 << 0,
		IgnoredByPickup      =   1 << 1,
		DontDisableOnCollect =   1 << 2,
		NoCoinRotation       =   1 << 3,
	}
}
