/*
 * Moves the character in a hop onto Archie's back. In makes the body kinematic, turns off the
 * rigid-body follower, records the start height and the distance to Archie's snap point, and
 * raises the Pouncing flag. Each frame LateExecute moves the character across the ground toward
 * Archie and sets its height from how much of that distance is covered. Past 95% it changes to
 * RideArchie. Out hands the body back to physics, snaps the spline follower and adjusts the run
 * speed.
 */
using UnityEngine;
using P31.ThePit;
using P31.ThePit.DataInfo;

public class ChaseArchieMCState_Pounce: State 
{
	private const float kf_PercentDistanceToTravelBeforeEnd = 0.95f;
	private const float kf_SpeedLoss = 3.5f;
	private const float kf_LandYOffset = 0.5f;
	/// <summary>
	/// The character closes on Archie at 1.5 times his run speed per second, so it gains on him
	/// even while he runs.
	/// </summary>
	private const float kf_PounceSpeedPercent = 1.5f;
	private const float kf_PounceHeight = 1.0f;
	
	//
	// Components:
	//
	private ChaseArchieMCControl 	mo_Control = null;
	private ChaseArchieMC 			mo_ControlledObject = null;
	
	//
	// Member Variables:
	//
	private Timer					mo_StateTimer;
	private float					mf_PounceDistance;
	private float					mf_StartY;
	
	private float					mf_StateTime = 0.5f;
	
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
		
		mo_ControlledObject.po_Animator.SetBool( "Jump", true );
		
		mo_ControlledObject.SetKinematic( true );
		
		mo_ControlledObject.po_RigidBodyFollower.enabled = false;

		mf_StartY = mo_ControlledObject.GetPosition().y;
		
		mo_Control.StatusFlags.SetFlag( ChaseArchieMCControl.eStatusFlags.ke_Pouncing );
		
		// Full 3D distance to the snap point, used as the 100% mark for the progress fraction.
		mf_PounceDistance = ( mo_ControlledObject.GetPosition() - mo_Control.po_Archie.CharacterSnapPosition.position ).magnitude;

		return false;
	}
	public override void LateExecute()
	{
		mo_StateTimer.Update( Time.deltaTime );

		Vector3 lo_DestPos = VectorTools.MoveToward_XZ(
			mo_ControlledObject.GetPosition(),
			mo_Control.po_Archie.GetPosition(),
			Time.deltaTime * kf_PounceSpeedPercent * mo_Control.po_Archie.RunSpeed );
		
		float lf_DistanceToArchie = VectorTools.Vector3ToXZVector2(
			lo_DestPos - mo_Control.po_Archie.GetPosition() ).magnitude;
		
		// Example: with a start distance of 4 and 3 left, progress is 0.25; it stays between 0 and
		// 1 even if the character ends up farther than at the start.
		float lf_DistanceTraveledPercent = Mathf.Clamp( 1.0f - (lf_DistanceToArchie / mf_PounceDistance), 0.0f, 1.0f );
		
		// The first half eases height using the start height and 1 unit above it; the second half
		// uses Archie's snap height plus 0.5 and the peak minus 0.5, so the descent is set against
		// his snap height.
		if( lf_DistanceTraveledPercent <= 0.5f )
		{
			lo_DestPos.y = Equations.EaseOutQuad( 1.0f - lf_DistanceTraveledPercent, mf_StartY, mf_StartY + kf_PounceHeight, 0.5f );
		}
		else if( (1.0f - lf_DistanceTraveledPercent) < 0.5f )
		{
			lo_DestPos.y = Equations.EaseOutQuad( 1.0f - lf_DistanceTraveledPercent, 
				mo_Control.po_Archie.CharacterSnapPosition.position.y + kf_LandYOffset, mf_StartY + kf_PounceHeight - kf_LandYOffset, 0.5f );
		}
				
		mo_ControlledObject.SetPosition( lo_DestPos );
		
		if( lf_DistanceTraveledPercent > kf_PercentDistanceToTravelBeforeEnd )
		{
			GetSM().ChangeState( typeof( ChaseArchieMCState_RideArchie ) );
			return;
		}
	}
	
	public override void FixedExecute()
	{
	}
	
	public override void Out()
	{
		// Snaps the follower to the nearest spline point plus the configured extra distance, so
		// spline following resumes from the landing spot.
		mo_Control.SplineFollowerData.SetNearestPosition( mo_ControlledObject.GetPosition(), AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.NearestPositionAddDistance );
		
		//
		// MC wants to hit the ground running so lets reflect that
		//
		mo_ControlledObject.RunSpeed = Tools.MoveToTargetValue( 
			mo_ControlledObject.RunSpeed, AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.MinRunSpeedPercent * mo_ControlledObject.TopSpeed, kf_SpeedLoss  );
		
		mo_ControlledObject.po_Animator.SetBool( "Jump", false );
		
		mo_ControlledObject.SetKinematic( false );
		
		mo_Control.StatusFlags.ClearFlag( ChaseArchieMCControl.eStatusFlags.ke_Pouncing );
		
		mo_ControlledObject.po_RigidBodyFollower.enabled = true;
	}
}
