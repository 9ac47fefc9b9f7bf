/*
 * Spawns one pooled object per configured prefab entry, holding them in an array indexed like the
 * prefab list. Awake sizes the array; EnableSpawner fills it once, parenting each object to its
 * entry's location or to the spawner and preloading those the pool had not preloaded.
 * DisableSpawner returns them all to the pool and allows spawning again, while Reinit spawns if
 * needed and then reinitialises each object.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiObjectSpawner<T> : Spawnable where T : Spawnable {

	#region Interface
	public List<PrefabInfo> Prefabs {
		get { return _prefabs; }
	}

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
	#endregion

	#region Unity
	public override void Awake() {
		base.Awake();
		// _prefabs must not grow after Awake, since EnableSpawner indexes this array by prefab
		// position.
		_spawnedObjects = new T[_prefabs.Count];
	}

	public override void Reinit() {
		EnableSpawner();
		if (_hasSpawned) {
			foreach (T spawnedObject in _spawnedObjects) {
				if (spawnedObject != null) {
					spawnedObject.Reinit();
				}
			}
		}
	}
	#endregion

	#region Spawner Methods
	virtual protected bool MustSpawn() {
		return true;
	}

	virtual public bool IsStateManagedByPathComponent() {
		return true;
	}

	public virtual void EnableSpawner() {
		if (!_hasSpawned && MustSpawn()) {
			bool alreadyPreloaded;
			for (int i = 0; i < _prefabs.Count; ++i) {
				
				// Checked before SpawnOne so the result reflects the pool state before this object
				// is taken.
				alreadyPreloaded = ComponentPool<Spawnable>.Instance.IsAvailablePreloaded(_prefabs[i]._prefab);
				
				_spawnedObjects[i] = (T) ComponentPool<Spawnable>.Instance.SpawnOne(_prefabs[i]._prefab);
				if (_prefabs[i]._location != null) {
					Tools.AttachObjectToTarget( _spawnedObjects[i].transform, _prefabs[i]._location);
				} else {
					_spawnedObjects[i].transform.parent = this.transform;
				}
				if (!alreadyPreloaded) {
					_spawnedObjects[i].Preload();
				}
			}
		}
		// Set even when MustSpawn returns false, so later calls spawn nothing until DisableSpawner
		// resets it.
		_hasSpawned = true;
	}

	public virtual void DisableSpawner() {
		for (int i = 0; i < _spawnedObjects.Length; ++i) {
			ComponentPool<Spawnable>.Instance.Unspawn( _spawnedObjects[i]);
			_spawnedObjects[i] = null;
		}
		
		_hasSpawned = false;
	}
	#endregion

	#region Preload
	/// <summary>
	/// Preload the object that can be spawned.
	/// </summary>
	override public void Preload() {
		base.Preload();
		EnableSpawner();
	}
	#endregion

	#region Variables
	[SerializeField]
	private List<PrefabInfo> _prefabs;
	protected T[] _spawnedObjects;
	private bool _hasSpawned = false;
	#endregion

}
