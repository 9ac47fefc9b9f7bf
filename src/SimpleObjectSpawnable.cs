/// <summary>
/// A plain pooled object spawned by SimpleObjectSpawner and MultiSimpleObjectSpawner.
/// </summary>
public class SimpleObjectSpawnable : Spawnable
{
}
