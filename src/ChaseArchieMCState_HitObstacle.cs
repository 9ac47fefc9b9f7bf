/*
 * Stuns the character for two seconds after it hits an obstacle. In plays the impact effects, ends
 * any speed boost, raises the Stunned flag, records the current speed and snaps the spline
 * follower. FixedExecute lowers the speed over the early part of the timer, then holds it at zero
 * while still stepping the spline physics. When the timer ends, Execute changes to Run. Out clears
 * the Hit animation, the HUD tap and the Stunned flag.
 */
using UnityEngine;
using P31.ThePit;
using P31.ThePit.DataInfo;

public class ChaseArchieMCState_HitObstacle: State 
{
	/// <summary>
	/// With the two-second timer, the slowdown begins 0.2 seconds in and ends at 0.8 seconds; after
	/// that the speed is 0.
	/// </summary>
	private const float kf_StartTimePercent = 0.1f;
	private const float kf_StopTimePercent = 0.4f;
	
    private const int ki_NumTapsToRecover = 3;
	
	//
	// Components:
	//
	private ChaseArchieMCControl	mo_Control = null;
	private ChaseArchieMC 			mo_ControlledObject = null;
	
	//
	// Member Variables:
	//
	private Timer				mo_StateTimer;
	private float				mf_OriginalRunSpeed;
	
	/// <summary>
	/// Read only when Start builds the timer, so changing it afterwards does not affect that timer.
	/// </summary>
	private float				mf_StateTime = 2.0f;
	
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
		mo_ControlledObject.po_SoundBank.Play( "Impact" );
		mo_Control.ParticleDictionary.Play( "Smack" );
		mo_ControlledObject.CachedCollector.EndPowerup( PowerupType.SpeedBoost );
		
		mo_Control.StatusFlags.SetFlag( ChaseArchieMCControl.eStatusFlags.ke_Stunned );
		
		mo_StateTimer.Reset();
		
		mf_OriginalRunSpeed = mo_ControlledObject.RunSpeed;
		// The spline follower is snapped to where the character stands at impact before the
		// slowdown moves it along.
		mo_Control.SplineFollowerData.SetNearestPosition( mo_ControlledObject.GetPosition() );
		
		// Play trip animation.
		mo_ControlledObject.po_Animator.SetBool( "Hit", true );
		mo_Control.Hurt();
		
		GameData.Instance.IncreaseCatchArchieObstacleDodged( -1 );
		
		return false;
	}
	
	public override bool Execute()
	{
		mo_ControlledObject.po_Animator.SetFloat( "Moving Speed", 0.0f );
		
		mo_StateTimer.Update( Time.deltaTime );
		
		mo_ControlledObject.SplineFollowerPhysic.Update( AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.FollowNodeDistance );
		
		if( mo_StateTimer.IsDone() ) 
		{
			GetSM().ChangeState( typeof( ChaseArchieMCState_Run ) );
			return false;
		}
		
		return true;
	}
	
	public override void FixedExecute()
	{
		// Before 10% the speed is held at its entry value; the lerp below gives the same result,
		// since Mathf.Lerp clamps its negative t to 0.
		if( mo_StateTimer.GetPercentTimeElapsed() < kf_StartTimePercent )
		{
			mo_ControlledObject.RunSpeed = mf_OriginalRunSpeed;
		}
		
		if( mo_StateTimer.GetPercentTimeElapsed() < kf_StopTimePercent )
		{
			// Example: entry speed 10, top speed 12 and loss 0.2 give a target of 7.6; at 25%
			// elapsed, t is 0.5 and the speed is 8.8. Max keeps the target from going below 0.
			mo_ControlledObject.RunSpeed = 
				Mathf.Lerp( mf_OriginalRunSpeed, 
					Mathf.Max( 
					mf_OriginalRunSpeed - AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.SpeedPercentLossPerObstacle * mo_ControlledObject.TopSpeed, 
					0.0f ),
					( mo_StateTimer.GetPercentTimeElapsed() - kf_StartTimePercent ) / (kf_StopTimePercent - kf_StartTimePercent ) );
		}
		else
		{
			mo_ControlledObject.RunSpeed = 0.0f;
		}
		
		mo_ControlledObject.SplineFollowerPhysic.FixedExecute( AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.FollowNodeDistance, 
												mo_ControlledObject.RunSpeed,
												mo_ControlledObject.po_RigidBody );
	}
	
	public override void Out()
	{
        mo_ControlledObject.po_Animator.SetBool( "Hit", false );
		
		ManagerSingleton<CA_HUDData>.Instance.IsTapActivated = false;
		
		
		mo_Control.StatusFlags.ClearFlag( ChaseArchieMCControl.eStatusFlags.ke_Stunned );
	}
}
