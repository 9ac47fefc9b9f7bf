using UnityEngine;

/// <summary>
/// One entry of a MultiObjectSpawner: the pooled prefab to spawn and, optionally, the transform to
/// attach the instance to.
/// </summary>
[System.Serializable]
public class PrefabInfo
{
	public Spawnable _prefab;
	public Transform _location;
}
