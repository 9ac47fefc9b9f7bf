using System;
using UnityEngine;

/// <summary>
/// The Toxicity Challenge generator's zones (big, medium and small sewer pipes), on the
/// TrackGenerator's object, indexed by zone id minus one.
/// </summary>
public class TrackGeneratorData_TC : MonoBehaviour
{
	[Serializable]
	public class ZoneData
	{
		public string Name;
	}

	public ZoneData[] EnvironementProperties = new ZoneData[0];
}
