using UnityEngine;

namespace P31.ThePit
{
	/// <summary>
	/// Running after Archie along the track: every transition but Run is tried each frame, then the
	/// control strafes, slides and speeds the hero up; the body follows the spline on physics steps.
	/// </summary>
	public class ChaseArchieMCState_Run : State
	{
		/// <summary>All 16 transitions but ke_Run.</summary>
		private const uint ku32_Transitions = 65535u & ~(1u << (int)eMCStates.ke_Run);

		private ChaseArchieMCControl mo_Control = null;
		private ChaseArchieMC mo_ControlledObject = null;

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
			mo_ControlledObject.SetKinematic( false );
			mo_ControlledObject.po_RigidBodyFollower.enabled = true;
			mo_ControlledObject.SplineFollowerPhysic.Init();
			mo_ControlledObject.po_RunSample.Play();
			return true;
		}

		public override bool Execute()
		{
			if( GetSM().ExecuteTransitions( ku32_Transitions ) ) return false;

			mo_Control.UpdateRun();
			return true;
		}

		public override void FixedExecute()
		{
			mo_Control.FixedUpdateRun();
		}

		public override void LateExecute()
		{
			mo_ControlledObject.ShadowPointDown();
		}
	}
}
