using System.Collections.Generic;
using UnityEngine;

// helper class to prevent unnecess prefab to be unloaded
public static class PrefabHelper
{
	private static Dictionary<string, Object> Paths = new Dictionary<string, Object>();

	public static Object GetPrefab( string ressourcePath )
	{
		Object prefab;
		// A path that fails to load caches null, so later calls return null without retrying.
		if( !Paths.TryGetValue( ressourcePath, out prefab ) )
		{
			prefab = Resources.Load( ressourcePath );
			Paths.Add( ressourcePath, prefab );
		}
		return prefab;
	}

	public static void DestroyPrefab( Object prefab )
	{
		// don't use GameObject because generic might be used ( scrptableobject -> load UI )
		string path = null;
		foreach( KeyValuePair<string, Object> pair in Paths )
		{
			if( prefab == pair.Value )
				path = pair.Key;
		}

		if( path == null )
		{
			Debug.LogWarning("Prefab not found... you load this object without" );
			return;
		}
		// The entry is removed first so a later GetPrefab for this path loads again instead of
		// returning the destroyed object.
		Paths.Remove( path );
		GameObject.DestroyImmediate( prefab, true );
	}
}
