namespace P31.ThePit
{
	/// <summary>
	/// The Chase Archie hero's transitions: each value is the bit index that a state passes to
	/// ExecuteTransitions (1 &lt;&lt; value) and that ChaseArchieMCControl.CheckAndExecuteTransition tests.
	/// Idle tries all 16 bits (65535); Jump tries 65031, which leaves out bits 3 to 8 (no jump, pounce
	/// or run from the air) and checks ke_RideArchie first.
	/// </summary>
	public enum eMCStates
	{
		ke_Win = 0,
		ke_Fail = 1,
		ke_HitObstacle = 2,
		ke_Jump = 3,
		ke_Pounce = 4,
		ke_Run = 5,
		ke_RideArchie = 9,
		ke_FallOffArchie = 10,
	}
}
