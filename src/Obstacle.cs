/// <summary>
/// A Chase Archie track obstacle. The hero's trigger tells what touched it: a low obstacle is
/// cleared by a jump, a high one by a slide; one cleared counts as dodged.
/// </summary>
public class Obstacle : Spawnable
{
	public bool IsLow = true;
	public bool IsHigh;
}
