/*
 * Abstract animator state behaviour that re-raises each Animator state callback (enter, update,
 * move, IK, exit) as a parameterless C# event, so code can subscribe without subclassing. Each
 * callback can also be logged under the class name.
 */
using UnityEngine;

public abstract class FFStateMachineBehaviourBase : StateMachineBehaviour
{
	public delegate void StateBehaviourEvent ();

	public event StateBehaviourEvent OnStateEnterEvent = null;
	public event StateBehaviourEvent OnStateUpdateEvent = null;
	public event StateBehaviourEvent OnStateMoveEvent = null;
	public event StateBehaviourEvent OnStateIKEvent = null;
	public event StateBehaviourEvent OnStateExitEvent = null;

	[SerializeField][Header("Debug")]
	private bool m_LogEvents = false;

	private string m_ClassName;

	/// <summary>
	/// m_ClassName is set only here, in the editor Reset callback; the log lines use it as their
	/// prefix.
	/// </summary>
	private void Reset()
	{
		m_ClassName = GetType().ToString ();
	}

	public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		// Subscribers get no animator, state info or layer, and they run before the optional log
		// line.
		if (OnStateEnterEvent != null)
			OnStateEnterEvent();

		if (m_LogEvents)
			Debug.Log ($"[{m_ClassName}] OnStateEnter called");
	}

	public override void OnStateUpdate ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		if (OnStateUpdateEvent != null)
			OnStateUpdateEvent();

		if (m_LogEvents)
			Debug.Log ($"[{m_ClassName}] OnStateUpdate called");
	}

	public override void OnStateMove ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		if (OnStateMoveEvent != null)
			OnStateMoveEvent();
		
		if (m_LogEvents)
			Debug.Log ($"[{m_ClassName}] OnStateMove called");
	}

	public override void OnStateIK ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		if (OnStateIKEvent != null)
			OnStateIKEvent();
		
		if (m_LogEvents)
			Debug.Log ($"[{m_ClassName}] OnStateIK called");
	}

	public override void OnStateExit ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		if (OnStateExitEvent != null)
			OnStateExitEvent();
		
		if (m_LogEvents)
			Debug.Log ($"[{m_ClassName}] OnStateExit called");
	}
}
