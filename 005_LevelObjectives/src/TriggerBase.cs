/*
 * Base class for trigger volumes that fire when the player enters while in a required state. On
 * entry a trigger either fires at once or, when m_DelayTriggerToExit is set, waits for the exit.
 * If the player's state does not match yet, a coroutine polls every frame until it does or the
 * player leaves. Firing sets m_Triggered, then either locks out further firing for good or starts
 * a cooldown. It finally calls the virtual OnTrigger, which subclasses override.
 */
using System.Collections;
using UnityEngine;

public class TriggerBase : MonoBehaviour
{
	public enum StateRestriction
	{
		Grinding,
		Manual,
		Jumping,
		None,
		QuarterPipe
	}
	
	[SerializeField] StateRestriction m_PlayerStateRequire;
	[SerializeField] float m_PostTriggerCooldown;
	[SerializeField] bool m_DelayTriggerToExit;
	[SerializeField] bool m_OnlyTriggerOnce = true;

	Coroutine m_TriggerTimeOutCoroutine;
	Coroutine m_TriggerPostCooldownCoroutine;
	bool m_DelayTriggeredUpToExit;
    bool m_HasTriggered;
    bool m_TriggerOnCooldown;
	/// <summary>
	/// This flag is reset on every entry and set by Trigger, so a subclass can read it right after
	/// base.OnTriggerEnter to learn whether that entry fired.
	/// </summary>
	protected bool m_Triggered = false;
	
	public virtual void OnEnable()
	{
        // The flag is cleared here because OnDisable stops the cooldown coroutine before it can
        // clear the flag itself.
        m_TriggerOnCooldown = false;
        m_DelayTriggeredUpToExit = false;
        m_HasTriggered = false;
	}
    
    public virtual void OnDisable()
    {
		if (m_TriggerTimeOutCoroutine != null)
		{
			StopCoroutine(m_TriggerTimeOutCoroutine);
			m_TriggerTimeOutCoroutine = null;
		}
		if (m_TriggerPostCooldownCoroutine != null)
		{
			StopCoroutine(m_TriggerPostCooldownCoroutine);
			m_TriggerPostCooldownCoroutine = null;
		}
    }
	
	public virtual void OnTriggerEnter(Collider other)
	{
		m_Triggered = false;
		if (m_TriggerOnCooldown == false && m_HasTriggered == false)
		{
			if (IsInPlayerState())
			{
				if (m_DelayTriggerToExit == true)
				{
					m_DelayTriggeredUpToExit = true;
				}
				else
				{
					Trigger();
				}
			}
			else if (m_TriggerTimeOutCoroutine == null)
			{
				// The watcher starts only when none is running, so repeated entries during one
				// stay never start a second poller.
				m_TriggerTimeOutCoroutine = StartCoroutine(WatchUntilPlayerStateGood());
			}
		}
	}
	
	public virtual void OnTriggerExit(Collider other)
	{
		if (m_TriggerTimeOutCoroutine != null)
		{
			StopCoroutine(m_TriggerTimeOutCoroutine);
			m_TriggerTimeOutCoroutine = null;
		}

		// With the delay option, entering in the right state only arms the trigger. It then fires
		// here on exit, even if the player's state has changed since entry.
		if (m_DelayTriggeredUpToExit == true)
		{
			Trigger();
			m_DelayTriggeredUpToExit = false;
		}
	}
	
	protected void Trigger() 
	{
        m_Triggered = true;

        // When m_OnlyTriggerOnce is false, m_HasTriggered stays false, so later entries can fire
        // again once any cooldown has ended.
        m_HasTriggered = m_OnlyTriggerOnce;

        if (m_TriggerTimeOutCoroutine != null)
		{
			StopCoroutine(m_TriggerTimeOutCoroutine);
			m_TriggerTimeOutCoroutine = null;
		}

		// A cooldown of zero or less skips the coroutine, leaving no gap between firings.
		if (m_PostTriggerCooldown > 0f)
		{
			m_TriggerPostCooldownCoroutine = StartCoroutine(PostTriggerCooldown());
		}
		
		OnTrigger();
	}
	
	public virtual void OnTrigger()
	{
	}
	
	bool IsInPlayerState()
	{
		TrickData currentTrick;
		if (SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick != null)
		{
			currentTrick = SingletonMonoBehaviour<TrickController>.Instance.ActiveTrick.TrickData;
		}
		else
		{
			currentTrick = null;
		}

		switch (m_PlayerStateRequire)
		{
			case StateRestriction.Jumping:
				if (m_PlayerStateRequire == StateRestriction.Jumping && SingletonMonoBehaviour<PlayerController>.Instance.OnGround == false)
				{
					return true;
				}
				break;
            case StateRestriction.QuarterPipe:
                if (m_PlayerStateRequire == StateRestriction.QuarterPipe && SingletonMonoBehaviour<QuarterPipeController>.Instance.IsJumpInProgress == true)
                {
                    return true;
                }
                break;
			case StateRestriction.Grinding:
				if (currentTrick != null && currentTrick.Type == TrickData.TrickType.Grind)
				{
					return true;
				}
				break;
			case StateRestriction.Manual:
				if (currentTrick != null && currentTrick.Type == TrickData.TrickType.Manual)
				{
					return true;
				}
				break;
			case StateRestriction.None:
				// None matches any player state, so an entry into a None trigger fires straight
				// away.
				return true;
		}
		
		return false;
	}
    
    IEnumerator WatchUntilPlayerStateGood()
    {
		while (true)
		{
			if (IsInPlayerState())
			{
				if (m_DelayTriggerToExit == true)
				{
					m_DelayTriggeredUpToExit = true;
				}
				else
				{
					Trigger();
				}
				yield break;
			}
			else
			{
				yield return null;
			}
		}
    }

	IEnumerator PostTriggerCooldown()
	{
        m_TriggerOnCooldown = true;

        yield return new WaitForSeconds(m_PostTriggerCooldown);

        m_TriggerOnCooldown = false;
	}
}
