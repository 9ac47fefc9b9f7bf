using UnityEngine;

/// <summary>
/// Base spawner of Spawnable.
/// Use _SpawnableParameter to choose node where component should be spawned.
/// </summary>
public class Spawner<T> : Spawnable where T : Spawnable {
	
	
	#region Interface
	public Vector3 LocalPosition {
		get {
			return CachedTransform.localPosition;
		}
		set {
			this.CachedTransform.localPosition = value;
		}
	}

	public Quaternion LocalRotation {
		get {
			return CachedTransform.localRotation;
		}
		set {
			this.CachedTransform.localRotation = value;
		}
	}

	public Vector3 LocalScale {
		get {
			return CachedTransform.localScale;
		}
		set {
			this.CachedTransform.localScale = value;
		}
	}
	
	/// <summary>
	/// Public Prefab property that can be overriden in subclass 
	/// so Preload uses the good Prefab.
	/// </summary>
	virtual public T Prefab {
		get {
			return mo_Prefab;
		}
		set {
			mo_Prefab = value;
		}
	}

	public override void Reinit() {
		EnableSpawner();
		
		if (mo_SpawnedObject) {
			mo_SpawnedObject.Reinit();
		}
	}
	#endregion
	
	#region Spawner Methods

	
	/// <summary>
	/// Return the prefab of the object that should be spawned.
	/// </summary>
	virtual protected T GetPrefabToSpawn() {
		// Subclasses override this to choose another prefab; Preload and EnableSpawner both go
		// through it.
		return Prefab;
	}

	virtual protected bool MustSpawn() {
		return true;
	}
	virtual public bool IsStateManagedByPathComponent() {
		return true;
	}

	/// <summary>
	/// Spawn the object coming from GetPrefabToSpawn.
	/// </summary>
	virtual public void EnableSpawner() {
		
		// Only spawns while nothing is held, so repeated calls from Preload or Reinit reuse the
		// same instance.
		if (mo_SpawnedObject == null && MustSpawn()) {
			T prefabToSpawn = GetPrefabToSpawn();
			
			// This is checked before SpawnOne, so only instances the pool did not already preload
			// get Preload.
			bool alreadyPreloaded = ComponentPool<Spawnable>.Instance.IsAvailablePreloaded(prefabToSpawn);
			
			mo_SpawnedObject = (T) ComponentPool<Spawnable>.Instance.SpawnOne(prefabToSpawn);
			
			mo_SpawnedObject.transform.parent = this.transform;
			
			if (!alreadyPreloaded) {
				mo_SpawnedObject.Preload();
			}
			
			// Reinit calls EnableSpawner again, but the guard above stops the recursion because
			// mo_SpawnedObject is now set.
			Reinit();
		}
	}

	virtual public void DisableSpawner() {
		if (mo_SpawnedObject) {
			ComponentPool<Spawnable>.Instance.Unspawn(mo_SpawnedObject);
			mo_SpawnedObject = null;
		}
	}
	#endregion

	#region Preload
	/// <summary>
	/// Preload the object that can be spawned.
	/// </summary>
	override public void Preload() {
		base.Preload();
		
		// A null prefab only logs a message and returns, leaving nothing spawned.
		if (GetPrefabToSpawn() == null) {
			Debug.Log("PathComponent - invalid PathObjectInfo - prefab is null : " + name);
			return;
		}
		
		EnableSpawner();
	}	
	#endregion
	
	#region Instance
	[SerializeField]
	protected T mo_Prefab;
	protected T mo_SpawnedObject;
	#endregion
}
