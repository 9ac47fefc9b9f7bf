using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every instance the pool creates sits in exactly one of its prefab's used or unused lists.
/// mdo_Used maps an active instance back to its prefab.
/// </summary>
public class GameObjectPool : ManagerSingleton<GameObjectPool>
{
	public bool mo_SendBroadcastMessageEnabled = false;

	// Dictionnary of used objects
	public Dictionary<Object, List<GameObject>> mdo_UsedByPrefab = new Dictionary<Object, List<GameObject>>();

	// Dictionnary of available objects
	public Dictionary<Object, List<GameObject>> mdo_UnusedByPrefab = new Dictionary<Object, List<GameObject>>();
	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so an instance must never be registered as used
	/// twice.
	/// </summary>
	public Dictionary<GameObject, Object> mdo_Used = new Dictionary<GameObject, Object>();

	private void AddEntry( Dictionary<Object, List<GameObject>> dict, Object prefab, GameObject go)
	{
		// if key is not in the Dictionary...
		List<GameObject> goList;
		if( !dict.TryGetValue( prefab, out goList ) )
		{
			// initialize one value and the array
			goList = new List<GameObject>();

			// and set the value int the dictionnary
			dict.Add( prefab, goList );
		}

		// add object
		goList.Add( go );
	}

	private bool RemoveEntry( Dictionary<Object, List<GameObject>> dict, Object prefab, GameObject go)
	{
		// if key is not in the Dictionary cancel unspawn
		List<GameObject> goList;
		if( !dict.TryGetValue( prefab, out goList ) )
			return false;

		if( goList.Exists( p=>p==go ) )
		{
			goList.Remove( go );
			return true;
		}
		else
			return false;
	}

	private void AddUnusedGameObject( Object prefab, GameObject go)
	{
		AddEntry( mdo_UnusedByPrefab, prefab, go);
	}

	private void AddUsedGameObject( Object prefab, GameObject go)
	{
		// register it to a prefab list
		mdo_Used.Add( go, prefab );
		AddEntry( mdo_UsedByPrefab, prefab, go );
	}

	/// <summary>
	/// A zero or negative count instantiates nothing. Spawned instances start active and used,
	/// preloaded ones inactive and unused.
	/// </summary>
	private List<GameObject> SpawnMultiple( Object prefab, int spawnCount, bool enabled )
	{
		List<GameObject> goList = new List<GameObject>();

		for ( int i = 0; i < spawnCount; i++)
		{
			GameObject go = (GameObject)Instantiate( prefab );
			go.SetActive(enabled);

			if (enabled)
				AddUsedGameObject( prefab, go );
			else
				AddUnusedGameObject( prefab, go );
			
			goList.Add( go );
		}
		return goList;
	}

	private List<GameObject> SpawnOrPrespawnMultiple(
		Object prefab,
		bool isPrespawn,
		int spawnCount = -1 )
	{
		List<GameObject> goList = new List<GameObject>();

		if( prefab == null )
			return goList;

		if( mdo_UnusedByPrefab.ContainsKey( prefab ) )
		{
			// reuse available ones one by one
			// if not and this is a spawn send message
			List<GameObject> availableList = mdo_UnusedByPrefab[prefab];
			if( availableList.Count > 0 )
			{
				// don't need to instantiate this as much...
				int preSpawnCount = spawnCount - availableList.Count;

				if( !isPrespawn )
				{
					int availableCount = availableList.Count;
					// A negative count reuses every unused instance.
					if( spawnCount >= 0 && spawnCount < availableCount )
						availableCount = spawnCount;
					// reuse available one
					for( int i=0; i<availableCount; ++i)
					{
						// Taking from the end keeps RemoveAt from shifting the list.
						GameObject go = availableList[availableList.Count-1];

						go.SetActive(true);
						availableList.RemoveAt( availableList.Count-1 );

						AddUsedGameObject( prefab, go );

						if( mo_SendBroadcastMessageEnabled )
							go.BroadcastMessage( "OnSpawned", SendMessageOptions.DontRequireReceiver );

						goList.Add( go );
					}
					// Spawning 12 with 8 unused reuses 8 and creates 4; spawning 5 with 8 unused
					// reuses 5 and creates none.
					preSpawnCount = spawnCount - availableCount;
				}
				// else prespawn -> do nothing
				
				spawnCount = preSpawnCount;
			}
		}

		List<GameObject> spawnedList = SpawnMultiple( prefab, spawnCount, !isPrespawn );
		goList.AddRange( spawnedList );
		return goList;
	}

	public List<GameObject> Spawn( Object prefab, int count )
	{
		return SpawnOrPrespawnMultiple( prefab, false, count );
	}

	public List<GameObject> PreLoad( Object prefab, int count )
	{
		return SpawnOrPrespawnMultiple( prefab, true, count );
	}

	public bool Unspawn( GameObject objectToDestroy )
	{
		// if object not exit return
		if( objectToDestroy == null )
			return false;

		// if not find in active report debug error due to not using the proper
		// spawn method or this objet is already destroy
		Object prefab;
		// Instances not made by this pool, or already unspawned, stop here, so none enters the
		// unused list twice.
		if( !mdo_Used.TryGetValue( objectToDestroy, out prefab ) )
		{
			Debug.LogError( "PoolManager - Unspawn objectToDestroy not found in used objects" );
			return false;
		}

		///////////////////////////////////////////////////
		// SWAP Active/Unactive Lists

		// remove from active object
		mdo_Used.Remove( objectToDestroy );
		RemoveEntry( mdo_UsedByPrefab, prefab, objectToDestroy );

		// add to unactive object
		AddEntry( mdo_UnusedByPrefab, prefab, objectToDestroy );

		// Disable in the scene
		objectToDestroy.SetActive( false );

		return true;
	}
}
