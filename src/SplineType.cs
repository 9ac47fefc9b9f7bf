/// <summary>
/// The splines a track block (PathComponent) can carry: the target line that Chase Archie runs on
/// and the middle lane of the Toxicity Challenge (the other lanes are side offsets from it).
/// </summary>
public enum SplineType
{
	eTarget = 0,
	eToxicityChallengeLane_03
}
