/*
 * Performs a jump. In gives the body one forward and upward impulse and starts the jump animation
 * and sound. Each frame Execute first checks for a switch to riding Archie, then the other
 * transitions. Otherwise it keeps the normal run update going until the short timer has ended and
 * the character is grounded again, then returns to Run.
 */
using UnityEngine;
using P31.ThePit;
using P31.ThePit.DataInfo;

public class ChaseArchieMCState_Jump: State 
{
	//
	// Components:
	//
	private ChaseArchieMCControl 	mo_Control = null;
	private ChaseArchieMC 			mo_ControlledObject = null;
	
	//
	// Member Variables:
	//
	private Timer				mo_StateTimer;
	
	/// <summary>
	/// Minimum time before landing counts; it keeps a body still touching the ground just after the
	/// impulse from ending the jump at once.
	/// </summary>
	private float				mf_StateTime = 0.25f;
	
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
		
		mo_StateTimer = new Timer( mf_StateTime );
	}
	
	public override bool In()
	{
		mo_StateTimer.Reset();
		
		mo_ControlledObject.SplineFollowerPhysic.Init();
		
		mo_ControlledObject.po_RigidBody.AddForce( 
			mo_ControlledObject.GetTransform_Forward().normalized * AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.JumpForceForward +
			Vector3.up * AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.JumpForceUp, ForceMode.Impulse );
		mo_ControlledObject.po_Animator.SetBool( "Jump", true );
		mo_ControlledObject.po_SoundBank.Play( "Jump" );
		
		return false;
	}
	
	public override bool Execute()
	{
		//
		// Checking Transitions:
		//
		if( GetSM().ExecuteTransitions( 1 << (int)eMCStates.ke_RideArchie ) ) 
		{
			mo_ControlledObject.po_Animator.SetBool( "Ride", true );
			return false;
		}
		if( GetSM().ExecuteTransitions( 65031 ) ) return false;
		
		//
		// jump timer:
		//
		mo_StateTimer.Update( Time.deltaTime );
		
		if( mo_StateTimer.IsDone() && mo_ControlledObject.IsGrounded() )
		{
			GetSM().ChangeState( typeof( ChaseArchieMCState_Run ) );
			return false;
		}
		
		// The usual run update keeps steering and speed going while airborne.
		mo_Control.UpdateRun();
		
		return true;
	}
	
	public override void FixedExecute()
	{
		mo_Control.FixedUpdateRun();
	}
	
	public override void Out()
	{
		mo_ControlledObject.po_Animator.SetBool( "Jump", false );
	}
}
