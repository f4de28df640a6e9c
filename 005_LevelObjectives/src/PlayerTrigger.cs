using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : TriggerBase
{
    [SerializeField]
    private UnityEvent m_ForwardEvent;
    [SerializeField]
    private UnityEvent m_ReverseEvent;


    void Start()
    {
	
    }

    override public void OnEnable()
    {
        base.OnEnable();
    }

    override public void OnDisable()
    {
        base.OnDisable();
        // Stops coroutines from this trigger so none outlive it while disabled.
        StopAllCoroutines();
    }

    [ContextMenu("Play Effect")]
    public void PlayAnimation()
    {
        //Trigger effect normally - this will go through all the checks.
        OnTrigger();
    }

    override public void OnTrigger()
    {   
        //All base requirements are met to trigger trap, play the events.
        base.OnTrigger();


        // Only one event fires, chosen by the game's direction at trigger time.
        if (SingletonMonoBehaviour<GameController>.Instance.ForwardsMode)
        {
            m_ForwardEvent.Invoke();
        }
        else
        {
            m_ReverseEvent.Invoke();
        }

    }

}
