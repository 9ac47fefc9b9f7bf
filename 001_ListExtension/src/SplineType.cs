/// <summary>
/// The splines a track block (PathComponent) can carry: the target line that Chase Archie runs on,
/// and the five lanes of the Toxicity Challenge, lane 3 in the middle.
/// </summary>
public enum SplineType
{
	eTarget = 0,
	eToxicityChallengeLane_01,
	eToxicityChallengeLane_02,
	eToxicityChallengeLane_03,
	eToxicityChallengeLane_04,
	eToxicityChallengeLane_05
}
