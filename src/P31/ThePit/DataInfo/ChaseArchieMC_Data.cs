using System;

namespace P31.ThePit.DataInfo
{
	/// <summary>
	/// The Chase Archie hero's tuning, read from JSON through AssetBundleJSONDataLoader.
	/// </summary>
	[Serializable]
	public class ChaseArchieMC_Data
	{
		/// <summary>Distance the spline target runs ahead of the hero.</summary>
		public float FollowNodeDistance;
		/// <summary>Share of the top speed lost on an obstacle hit.</summary>
		public float SpeedPercentLossPerObstacle;
		public float JumpForceForward;
		public float JumpForceUp;
		/// <summary>Distance added when the hero is put back on the spline after a pounce.</summary>
		public float NearestPositionAddDistance;
		/// <summary>Share of the top speed the hero lands at after a pounce.</summary>
		public float MinRunSpeedPercent;
		/// <summary>Run speed gained per second up to the top speed.</summary>
		public float Acceleration;
		/// <summary>Side distance between two of the three strafe lanes.</summary>
		public float StrafeDistance;
		public float StrafeSpeed;
		/// <summary>Distance to Archie under which a tap pounces.</summary>
		public float PounceDistance;
		public float SlideTime;
		public float StunTime;
		/// <summary>Taps that shake off a stun.</summary>
		public int TapsToRecover;
		/// <summary>Lean corrected by one tap while riding (the lean falls off at 1).</summary>
		public float RideLeanPerTap;
	}
}
