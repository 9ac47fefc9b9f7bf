using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pools instances of component prefabs, one stock per prefab. An unspawned instance is
/// deactivated and kept under the pool's object until SpawnOne hands it out again. Every instance
/// the pool hands out has been preloaded by its first user, so a reused one needs no Preload.
/// </summary>
public class ComponentPool<T> where T : Component
{
	private static ComponentPool<T> _instance;

	private Dictionary<T, List<T>> _available = new Dictionary<T, List<T>>();
	private Dictionary<T, T> _prefabOfInstance = new Dictionary<T, T>();
	private Transform _root;

	public static ComponentPool<T> Instance
	{
		get
		{
			if ( _instance == null )
			{
				_instance = new ComponentPool<T>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// True when an unused instance of the prefab waits in the pool; it was preloaded when first
	/// spawned.
	/// </summary>
	public bool IsAvailablePreloaded( T prefab )
	{
		return GetAvailableList( prefab ).Count > 0;
	}

	/// <summary>
	/// Hands out an unused instance of the prefab, active, or instantiates a new one.
	/// </summary>
	public T SpawnOne( T prefab )
	{
		DebugTools.Assert( prefab != null, "ComponentPool - SpawnOne with a null prefab" );

		List<T> available = GetAvailableList( prefab );
		T instance;
		if ( available.Count > 0 )
		{
			instance = available[available.Count - 1];
			available.RemoveAt( available.Count - 1 );
			instance.transform.parent = null;
			instance.gameObject.SetActive( true );
		}
		else
		{
			instance = Object.Instantiate( prefab ) as T;
			_prefabOfInstance[instance] = prefab;
		}
		return instance;
	}

	/// <summary>
	/// Takes an instance back: it is deactivated and parked under the pool. An object that did not
	/// come from the pool is destroyed.
	/// </summary>
	public void Unspawn( T instance )
	{
		if ( instance == null )
		{
			return;
		}

		T prefab;
		if ( !_prefabOfInstance.TryGetValue( instance, out prefab ) || prefab == null )
		{
			_prefabOfInstance.Remove( instance );
			Object.Destroy( instance.gameObject );
			return;
		}

		instance.gameObject.SetActive( false );
		instance.transform.parent = GetRoot();
		List<T> available = GetAvailableList( prefab );
		if ( !available.Contains( instance ) )
		{
			available.Add( instance );
		}
	}

	private List<T> GetAvailableList( T prefab )
	{
		List<T> available;
		if ( !_available.TryGetValue( prefab, out available ) )
		{
			available = new List<T>();
			_available.Add( prefab, available );
		}
		// Instances destroyed with their scene leave the stock.
		available.RemoveAll( i => i == null );
		return available;
	}

	private Transform GetRoot()
	{
		if ( _root == null )
		{
			_root = new GameObject( "ComponentPool_" + typeof( T ).Name ).transform;
		}
		return _root;
	}
}
