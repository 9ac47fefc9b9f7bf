using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Small helpers: value stepping and ranges, random picks, and attaching objects under others.
/// </summary>
public static class Tools
{
	/// <summary>
	/// Moves value toward target by at most step, without passing it.
	/// </summary>
	public static float MoveToTargetValue( float value, float target, float step )
	{
		if ( value < target )
		{
			return Mathf.Min( value + step, target );
		}
		return Mathf.Max( value - step, target );
	}

	/// <summary>
	/// Where value lies between min and max, as 0..1 (clamped).
	/// </summary>
	public static float ToClampedPercent( float value, float min, float max )
	{
		if ( Mathf.Approximately( max, min ) )
		{
			return value >= max ? 1f : 0f;
		}
		return Mathf.Clamp01( ( value - min ) / ( max - min ) );
	}

	/// <summary>
	/// The value at percent (0..1) of the way from min to max.
	/// </summary>
	public static float PercentToRange( float percent, float min, float max )
	{
		return min + ( max - min ) * percent;
	}

	public static T GetRandomElementFromList<T>( List<T> list )
	{
		return list[Random.Range( 0, list.Count )];
	}

	/// <summary>
	/// Parents obj under target with an identity local position, rotation and scale.
	/// </summary>
	public static void AttachObjectToTarget( Transform obj, Transform target )
	{
		obj.parent = target;
		obj.localPosition = Vector3.zero;
		obj.localRotation = Quaternion.identity;
		obj.localScale = Vector3.one;
	}

	/// <summary>
	/// Instantiates prefab and attaches the copy under parent.
	/// </summary>
	public static GameObject CreateAndAttachToObject( GameObject prefab, Transform parent )
	{
		GameObject instance = Object.Instantiate( prefab ) as GameObject;
		AttachObjectToTarget( instance.transform, parent );
		return instance;
	}
}
