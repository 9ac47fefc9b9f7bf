/*
 * Waiting state that does nothing on entry, in physics steps or on exit; each frame it only offers
 * the state machine's transitions.
 */
using UnityEngine;
using P31.ThePit;
using P31.ThePit.DataInfo;

public class ChaseArchieMCState_Idle: State 
{
	//
	// Components:
	//
	private ChaseArchieMCControl mo_Control = null;
	private ChaseArchieMC mo_ControlledObject = null;
	
	//
	// Methods:
	//
	public void Start()
	{
		mo_Control = GetComponent< ChaseArchieMCControl >();
		DebugTools.Assert( mo_Control != null, 
							string.Format( "{0} has no mo_Control for state {1}\n", DebugTools.GetHierarchy( gameObject ), GetStateName() ) );
		
		mo_ControlledObject = mo_Control.ControlledObject;
		DebugTools.Assert( mo_ControlledObject != null, 
							string.Format( "{0} has no mo_ControlledObject for state {1}\n", DebugTools.GetHierarchy( gameObject ), GetStateName() ) );
	}
	
	public override bool In()
	{
		return false;
	}
	
	public override bool Execute()
	{
		// Returns false as soon as a transition is taken, so no further work runs in a state that
		// is being left.
		if( GetSM().ExecuteTransitions( 65535 ) ) return false;
		
		return true;
	}
	
	public override void FixedExecute()
	{
	}
	
	public override void Out()
	{
	}
}
