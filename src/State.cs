using UnityEngine;

/// <summary>
/// One state of a StateMachine, a component on the machine's object. The machine calls In on
/// entry (false skips Execute for that frame), Execute every Update, FixedExecute and LateExecute
/// from FixedUpdate and LateUpdate, and Out on exit; ResetState runs before each In.
/// </summary>
public class State : MonoBehaviour
{
	private StateMachine mo_StateMachine;

	public virtual bool In()
	{
		return true;
	}

	public virtual bool Execute()
	{
		return true;
	}

	public virtual void FixedExecute()
	{
	}

	public virtual void LateExecute()
	{
	}

	public virtual void Out()
	{
	}

	public virtual void ResetState()
	{
	}

	/// <summary>
	/// The state's class name, e.g. "ChaseArchieMCState_Run".
	/// </summary>
	public string GetStateName()
	{
		return GetType().Name;
	}

	/// <summary>
	/// The StateMachine on the same object.
	/// </summary>
	public StateMachine GetSM()
	{
		if ( mo_StateMachine == null )
		{
			mo_StateMachine = GetComponent<StateMachine>();
		}
		return mo_StateMachine;
	}
}
