using System;

/// <summary>
/// Archie's tuning, read from JSON through AssetBundleJSONDataLoader (his speed per difficulty is in
/// ChaseArchieGameManager_Data).
/// </summary>
[Serializable]
public class Archie_Data
{
	public static Archie_Data Instance
	{
		get { return AssetBundleJSONDataLoader<Archie_Data>.Instance; }
	}

	/// <summary>Distance under which a spline follower counts as arrived and stops turning.</summary>
	public float StopMovementDistance;
	/// <summary>Archie's head start along the track.</summary>
	public float StartLeadDistance;
	/// <summary>Past this lead Archie slows down to SlowDownPercent of his speed.</summary>
	public float MaxLeadDistance;
	public float SlowDownPercent;
	/// <summary>Distance over which Archie brakes to a stop once caught.</summary>
	public float BrakeDistance;
}
