/*
 * Holds the hero still until a stun ends. In sets the Stunned flag, starts the stun timer, zeroes
 * the run speed and turns on HUD tapping. Execute first tries the Win and Fail transitions, then
 * counts screen taps and switches to Run when the timer runs out or enough taps arrive. Out undoes
 * the flag, the animator bool and the HUD tapping, so the control's pounce and ride checks work
 * again.
 */
using UnityEngine;
using P31.ThePit.DataInfo;

namespace P31.ThePit
{
	/// <summary>
	/// Dazed on the ground after falling off Archie: the hero stands still for the stun time, or until
	/// the screen has been tapped TapsToRecover times, then runs again.
	/// </summary>
	public class ChaseArchieMCState_Stunned : State
	{
		/// <summary>
		/// Only Win and Fail are tried, so no hit, jump or pounce can break the stun.
		/// </summary>
		private const uint ku32_Transitions = (1u << (int)eMCStates.ke_Win) | (1u << (int)eMCStates.ke_Fail);

		private ChaseArchieMCControl mo_Control = null;
		private ChaseArchieMC mo_ControlledObject = null;
		private Timer mo_StunTimer = new Timer();
		private int mi_Taps;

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
			mo_Control.StatusFlags.SetFlag( ChaseArchieMCControl.eStatusFlags.ke_Stunned );
			mo_StunTimer.Start( AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.StunTime );
			mi_Taps = 0;

			mo_ControlledObject.RunSpeed = 0.0f;
			mo_ControlledObject.po_Animator.SetBool( "Stunned", true );
			mo_ControlledObject.po_RunSample.Stop();
			ManagerSingleton<CA_HUDData>.Instance.IsTapActivated = true;
			return true;
		}

		public override bool Execute()
		{
			if( GetSM().ExecuteTransitions( ku32_Transitions ) ) return false;

			// At most one tap counts per frame, since the event is consumed once.
			if( mo_ControlledObject.ConsumeEvent( ChaseArchieMC.eEvents.ke_ScreenTapped ) )
				mi_Taps++;

			mo_StunTimer.Update( Time.deltaTime );
			// With TapsToRecover 3, the third counted tap ends the stun even with time left; a
			// value of 0 ends it on the first frame.
			if( mo_StunTimer.IsDone() || mi_Taps >= AssetBundleJSONDataLoader<ChaseArchieMC_Data>.Instance.TapsToRecover )
			{
				GetSM().ChangeState( typeof( ChaseArchieMCState_Run ) );
				return false;
			}
			return true;
		}

		public override void FixedExecute()
		{
			mo_ControlledObject.po_Animator.SetFloat( "Moving Speed", 0.0f );
		}

		public override void LateExecute()
		{
			mo_ControlledObject.ShadowPointDown();
		}

		public override void Out()
		{
			// While set, this flag makes CanPounce and the RideArchie transition fail.
			mo_Control.StatusFlags.ClearFlag( ChaseArchieMCControl.eStatusFlags.ke_Stunned );
			mo_ControlledObject.po_Animator.SetBool( "Stunned", false );
			ManagerSingleton<CA_HUDData>.Instance.IsTapActivated = false;
		}
	}
}
