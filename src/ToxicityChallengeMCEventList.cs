/// <summary>
/// The Toxicity Challenge hero's move events: jump and slide (from the controller or the
/// tutorial), and an urchin hit (from the hero's trigger).
/// </summary>
public class ToxicityChallengeMCEventList : Sellaria_EventList< ToxicityChallengeMCEventList.eEvents >
{
	public enum eEvents
	{
		ke_Jump = 0,
		ke_Slide,
		ke_Hit,

		/// <summary>
		/// Count of events; keep it as the last entry.
		/// </summary>
		ke_Count,
	}
}
