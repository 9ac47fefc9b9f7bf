using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns at most one collectable, of a type picked among its allowed types by whoever answers
/// CanSpawnRequest (the game manager); nothing spawns when nobody answers yes.
/// </summary>
public class MultiCollectableSpawner : Spawner<Collectable>
{
	public delegate bool CanSpawnRequestDelegate( List<CollectableType> ato_CollectableTypes, ref CollectableType ae_ChosenType );

	public static event CanSpawnRequestDelegate CanSpawnRequest;

	/// <summary>
	/// The types this spawner may give.
	/// </summary>
	[SerializeField]
	private List<CollectableType> _collectableTypes = new List<CollectableType>();

	/// <summary>
	/// One collectable prefab per type it may give.
	/// </summary>
	[SerializeField]
	private List<Collectable> _collectablePrefabs = new List<Collectable>();

	private CollectableType _chosenType = CollectableType.Count;

	/// <summary>
	/// The collectable spawned sits at the spawner (the pool hands it out wherever it was).
	/// </summary>
	public override void EnableSpawner()
	{
		base.EnableSpawner();
		if ( mo_SpawnedObject != null )
		{
			mo_SpawnedObject.transform.localPosition = Vector3.zero;
		}
	}

	protected override bool MustSpawn()
	{
		_chosenType = CollectableType.Count;
		if ( CanSpawnRequest == null || _collectableTypes.Count == 0 )
		{
			return false;
		}

		CollectableType chosen = CollectableType.Count;
		if ( !CanSpawnRequest( _collectableTypes, ref chosen ) || chosen == CollectableType.Count )
		{
			return false;
		}
		_chosenType = chosen;
		return GetPrefabOfType( chosen ) != null;
	}

	/// <summary>
	/// The prefab of the chosen type; before any choice, the first one (so Preload has a prefab).
	/// </summary>
	protected override Collectable GetPrefabToSpawn()
	{
		Collectable prefab = GetPrefabOfType( _chosenType );
		if ( prefab != null )
		{
			return prefab;
		}
		return _collectablePrefabs.Count > 0 ? _collectablePrefabs[0] : Prefab;
	}

	private Collectable GetPrefabOfType( CollectableType ae_Type )
	{
		foreach ( Collectable prefab in _collectablePrefabs )
		{
			if ( prefab != null && prefab.Type == ae_Type )
			{
				return prefab;
			}
		}
		return null;
	}
}
