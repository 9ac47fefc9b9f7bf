/// <summary>
/// A Toxicity Challenge urchin, the obstacle of the lanes. Touching it hurts the hero unless the hero
/// jumps over a low one or slides under a high one.
/// </summary>
public class Urchin : Spawnable
{
	public bool IsHigh;
}
