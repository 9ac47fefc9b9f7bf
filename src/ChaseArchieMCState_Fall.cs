/*
 * Handles the character falling off Archie. In plays the fall sounds, ends the ride animations and
 * frees the body from kinematic control. It also forces the spline follower onto its target spline
 * and raises the FallingOffArchie flag. For 0.45 seconds each physics step keeps sending Archie
 * the Ride event and copies his spline follower data, then Execute switches to Stunned. Out undoes
 * the forcing, snaps the follower to the nearest spline point and restores the rigid-body
 * follower.
 */
using UnityEngine;
using P31.ThePit;
using P31.ThePit.DataInfo;

public class ChaseArchieMCState_Fall: State 
{
	/// <summary>
	/// Seconds spent in this state before moving on to Stunned.
	/// </summary>
	private const float kf_TimeToFallOff = 0.45f;
	
	//
	// Components:
	//
	private ChaseArchieMCControl 	mo_Control = null;
	private ChaseArchieMC 			mo_ControlledObject = null;
	
	//
	// Member Variables:
	//
	private Timer					mo_FallingOffTimer;
	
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
		
		// The timer is created here, so In, which resets it, depends on Start having run first.
		mo_FallingOffTimer = new Timer( kf_TimeToFallOff );
	}
	
	public override bool In()
	{
		mo_ControlledObject.po_VOSoundBank.Play( "Fall" );
		// The follower stays off for the whole fall and is turned back on in Out.
		mo_ControlledObject.po_RigidBodyFollower.enabled = false;
		
		mo_Control.SplineFollowerData.EnableForceSplineSystem( SplineType.eTarget );

		mo_Control.StatusFlags.SetFlag( ChaseArchieMCControl.eStatusFlags.ke_FallingOffArchie );
		
		mo_FallingOffTimer.Reset();
		
		mo_ControlledObject.ResetModelRotation();
		
		//
		// Physics
		//
		mo_ControlledObject.SetKinematic( false );
		
		//
		// Animations:
		//
		mo_ControlledObject.po_Animator.SetBool( "Ride", false );
		mo_Control.po_Archie.po_Animator.SetBool( "Ride", false );

		mo_ControlledObject.SetColliderType( ChaseArchieMC.eColliderType.ke_Normal );
		
		mo_ControlledObject.po_SoundBank.Play( "Tumble" );

		GameData.Instance.IncreaseFallOffOfArchie();
		
		return false;
	}
	
	public override bool Execute()
	{
		mo_FallingOffTimer.Update( Time.deltaTime );
		if( mo_FallingOffTimer.IsDone() )
		{
			GetSM().ChangeState( typeof( ChaseArchieMCState_Stunned ) );
			return false;
		}
		
		return true;
	}
	
	public override void FixedExecute()
	{
		// Sent every physics step, so Archie keeps receiving the Ride event while the character
		// tumbles.
		mo_Control.po_Archie.po_EventReceiver.SendEvent< ArchieEventList.eEvents >( ArchieEventList.eEvents.ke_Ride );
		
		mo_ControlledObject.po_SplineFollowerData.MimeDatas( mo_Control.po_Archie.po_SplineFollowerData );
	}
	
	public override void Out()
	{
		mo_Control.SplineFollowerData.DisableForceSplineSystem();
		// Snapping to the nearest point after the forced spline ends lets the follower continue
		// from where the fall left the character.
		mo_Control.SplineFollowerData.SetNearestPosition( mo_ControlledObject.GetPosition() );
		
		mo_Control.StatusFlags.ClearFlag( ChaseArchieMCControl.eStatusFlags.ke_FallingOffArchie );
		
		// Just in case we were messing with it.
		mo_ControlledObject.ResetModelRotation();

		mo_ControlledObject.po_RigidBodyFollower.enabled = true;
		
		ManagerSingleton<CA_HUDData>.Instance.IsLeanRightActivated = false;
		
		// We let go of our character so we bail out all bool's to make sure we are not playing riding animations.
		mo_ControlledObject.po_Animator.SetBool( "Ride", false );
		mo_Control.po_Archie.po_Animator.SetBool( "Ride", false );
	}
}
