/// <summary>
/// Multi-prefab spawner fixed to SimpleObjectSpawnable objects, adding no behaviour.
/// </summary>
public class MultiSimpleObjectSpawner : MultiObjectSpawner<SimpleObjectSpawnable> {
	
}
