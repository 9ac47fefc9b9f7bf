/// <summary>
/// A spawnable the hero picks up on the track. Create hands the item prefab the pattern
/// library's description of it once it is loaded.
/// </summary>
public class PickableItem : Spawnable
{
	private TCPatterns.SpawnableDesc mo_Description;

	public TCPatterns.SpawnableDesc Description
	{
		get { return mo_Description; }
	}

	public virtual void Create( TCPatterns.SpawnableDesc ao_Description )
	{
		mo_Description = ao_Description;
	}
}
