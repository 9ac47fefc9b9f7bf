/*
 * Each frame, Execute first tries the win, fail and fall-off transitions, then moves the lean by
 * drift, instability and input, and shows it on the HUD and the animator. FixedExecute keeps
 * Archie riding and the hero's spline data matching his. LateExecute pins the hero to Archie's
 * snap point. In turns off the hero's own physics and run sound, which the ride no longer needs.
 * Out undoes the flag, colliders, collector pause and HUD.
 */
using UnityEngine;
using P31.ThePit.DataInfo;

namespace P31.ThePit
{
	/// <summary>
	/// On Archie's back: the hero sits at Archie's snap point while Archie keeps running. The balance
	/// (RideLean) drifts to one side, changing side now and then, and the further it leans the faster
	/// it tips; taps on the other side (or the tilt in analog mode) push it back. At -1 or 1 the hero
	/// falls off; the game manager's ride timer decides the win.
	/// </summary>
	public class ChaseArchieMCState_RideArchie : State
	{
		/// <summary>
		/// Bits 0, 1 and 10 (value 1027): only win, fail and fall-off can end the ride.
		/// </summary>
		private const uint ku32_Transitions = (1u << (int)eMCStates.ke_Win) | (1u << (int)eMCStates.ke_Fail) | (1u << (int)eMCStates.ke_FallOffArchie);
		private const float kf_LeanButtonThreshold = 0.25f;
		private const float kf_AnalogLeanFactor = 4.0f;
		/// <summary>Tipping speed added per unit of lean, per second.</summary>
		private const float kf_LeanInstability = 0.6f;
		private const float kf_MinDriftTime = 1.0f;
		private const float kf_MaxDriftTime = 2.5f;

		private ChaseArchieMCControl mo_Control = null;
		private ChaseArchieMC mo_ControlledObject = null;
		private Timer mo_DriftTimer = new Timer();
		private float mf_DriftDirection;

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
			mo_Control.StatusFlags.SetFlag( ChaseArchieMCControl.eStatusFlags.ke_Riding );
			mo_Control.RideLean = 0.0f;
			// The integer Random.Range excludes its max, so it gives 0 or 1: an even chance of
			// either side.
			mf_DriftDirection = Random.Range( 0, 2 ) == 0 ? -1.0f : 1.0f;
			mo_DriftTimer.Start( Random.Range( kf_MinDriftTime, kf_MaxDriftTime ) );

			mo_ControlledObject.SetKinematic( true );
			mo_ControlledObject.po_RigidBodyFollower.enabled = false;
			mo_ControlledObject.SetColliderType( ChaseArchieMC.eColliderType.ke_Ride );
			mo_ControlledObject.CachedCollector.IsPaused = true;
			mo_ControlledObject.po_RunSample.Stop();

			mo_ControlledObject.po_Animator.SetBool( "Ride", true );
			mo_Control.po_Archie.po_Animator.SetBool( "Ride", true );
			mo_ControlledObject.po_SoundBank.Play( "Ride" );
			return true;
		}

		public override bool Execute()
		{
			// A taken transition returns before the lean update, so the leaving frame changes
			// nothing.
			if( GetSM().ExecuteTransitions( ku32_Transitions ) ) return false;

			float dt = Time.deltaTime;
			float lf_LeanPerTap = AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.RideLeanPerTap;

			mo_DriftTimer.Update( dt );
			if( mo_DriftTimer.IsDone() )
			{
				mf_DriftDirection = -mf_DriftDirection;
				mo_DriftTimer.Start( Random.Range( kf_MinDriftTime, kf_MaxDriftTime ) );
			}
			// The lean term has the lean's own sign, so it speeds up tipping. For example, with
			// drift speed 0.2, lean 0.5 and dt 0.1, the lean gains (0.2 + 0.5 × 0.6) × 0.1 = 0.05.
			mo_Control.RideLean += ( mf_DriftDirection * ChaseArchieGameManager.Instance.CurrentLevelData.RideDriftSpeed + mo_Control.RideLean * kf_LeanInstability ) * dt;

			if( mo_Control.pb_RideModeAnalog )
			{
				// For example, full tilt (1) with RideLeanPerTap 0.1 moves the lean by 0.4 per
				// second.
				mo_Control.RideLean += mo_Control.pf_AccelerometerXPercent * lf_LeanPerTap * kf_AnalogLeanFactor * dt;
			}
			if( mo_ControlledObject.ConsumeEvent( ChaseArchieMC.eEvents.ke_ScreenTappedLeft ) )
			{
				mo_Control.RideLean -= lf_LeanPerTap;
			}
			if( mo_ControlledObject.ConsumeEvent( ChaseArchieMC.eEvents.ke_ScreenTappedRight ) )
			{
				mo_Control.RideLean += lf_LeanPerTap;
			}
			// Clamping keeps the lean in [-1, 1] for the HUD and animator, whatever the taps
			// added.
			mo_Control.RideLean = Mathf.Clamp( mo_Control.RideLean, -1.0f, 1.0f );

			CA_HUDData hud = ManagerSingleton<CA_HUDData>.Instance;
			// A positive lean is corrected by left taps, so the left button lights past 0.25.
			hud.IsLeanLeftActivated = mo_Control.RideLean > kf_LeanButtonThreshold;
			hud.IsLeanRightActivated = mo_Control.RideLean < -kf_LeanButtonThreshold;
			hud.RideIndicatorFactor = mo_Control.RideLean;

			// The lean maps to the animator's 0..1: -1 gives 0, 0 gives 0.5, 1 gives 1.
			mo_ControlledObject.po_Animator.SetFloat( "RideLean", ( mo_Control.RideLean + 1.0f ) * 0.5f );
			return true;
		}

		public override void FixedExecute()
		{
			mo_Control.po_Archie.po_EventReceiver.SendEvent< ArchieEventList.eEvents >( ArchieEventList.eEvents.ke_Ride );
			// Copying Archie's spline data keeps the hero's track position matching Archie's while
			// he is carried.
			mo_ControlledObject.po_SplineFollowerData.MimeDatas( mo_Control.po_Archie.po_SplineFollowerData );
		}

		public override void LateExecute()
		{
			// Done in the late step so the hero follows where Archie has already moved this frame.
			mo_ControlledObject.SetPosition( mo_Control.po_Archie.CharacterSnapPosition.position );
			mo_ControlledObject.SetRotation( mo_Control.po_Archie.CharacterSnapPosition.rotation );
			mo_ControlledObject.ShadowPointDown();
		}

		public override void Out()
		{
			mo_Control.StatusFlags.ClearFlag( ChaseArchieMCControl.eStatusFlags.ke_Riding );
			mo_ControlledObject.CachedCollector.IsPaused = false;
			mo_ControlledObject.SetColliderType( ChaseArchieMC.eColliderType.ke_Normal );

			CA_HUDData hud = ManagerSingleton<CA_HUDData>.Instance;
			hud.IsLeanLeftActivated = false;
			hud.IsLeanRightActivated = false;
			hud.RideIndicatorFactor = 0.0f;

			// A win keeps the hero on Archie (the End state holds him at the snap point).
			if( !mo_Control.StatusFlags.GetFlag( ChaseArchieMCControl.eStatusFlags.ke_Win ) )
			{
				mo_Control.RideLean = 0.0f;
			}
		}
	}
}
