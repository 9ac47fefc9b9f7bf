namespace P31.ThePit
{
	/// <summary>
	/// Archie's events. ke_Ride, sent on each physics step while the hero is on (or tumbling off)
	/// Archie, keeps him at his ridden pace for that step.
	/// </summary>
	public class ArchieEventList : Sellaria_EventList< ArchieEventList.eEvents >
	{
		public enum eEvents
		{
			ke_Ride = 0,

			/// <summary>
			/// Count of events; keep it as the last entry.
			/// </summary>
			ke_Count,
		}
	}
}
