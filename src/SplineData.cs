using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One spline of a track block: a polyline of points in the block's local space, with its type.
/// Distances are measured along the points from the first one.
/// </summary>
[System.Serializable]
public class SplineData
{
	public SplineType Type;

	[SplineNodeList]
	public List<Vector3> nodeList = new List<Vector3>();

	/// <summary>
	/// The length of the whole spline.
	/// </summary>
	public float GetMaxSplineDistance()
	{
		float length = 0f;
		for ( int i = 1; i < nodeList.Count; i++ )
		{
			length += ( nodeList[i] - nodeList[i - 1] ).magnitude;
		}
		return length;
	}

	/// <summary>
	/// The local point at the distance from the start, clamped to the spline's ends.
	/// </summary>
	public Vector3 GetLocalPosition( float af_Distance )
	{
		if ( nodeList.Count == 0 )
		{
			return Vector3.zero;
		}

		for ( int i = 1; i < nodeList.Count; i++ )
		{
			float segment = ( nodeList[i] - nodeList[i - 1] ).magnitude;
			if ( af_Distance <= segment && segment > 0f )
			{
				return Vector3.Lerp( nodeList[i - 1], nodeList[i], Mathf.Max( af_Distance, 0f ) / segment );
			}
			af_Distance -= segment;
		}
		return nodeList[nodeList.Count - 1];
	}

	/// <summary>
	/// The local direction of travel at the distance (unit length; forward when undefined).
	/// </summary>
	public Vector3 GetLocalDirection( float af_Distance )
	{
		for ( int i = 1; i < nodeList.Count; i++ )
		{
			Vector3 segment = nodeList[i] - nodeList[i - 1];
			if ( ( af_Distance <= segment.magnitude || i == nodeList.Count - 1 ) && segment.sqrMagnitude > 0f )
			{
				return segment.normalized;
			}
			af_Distance -= segment.magnitude;
		}
		return Vector3.forward;
	}

	/// <summary>
	/// The distance along the spline of the point nearest to the local point.
	/// </summary>
	public float GetNearestDistance( Vector3 av3_LocalPoint )
	{
		float bestDistance = 0f;
		float bestSqr = float.MaxValue;
		float start = 0f;
		for ( int i = 1; i < nodeList.Count; i++ )
		{
			Vector3 segment = nodeList[i] - nodeList[i - 1];
			float length = segment.magnitude;
			float along = length > 0f ? Mathf.Clamp( Vector3.Dot( av3_LocalPoint - nodeList[i - 1], segment / length ), 0f, length ) : 0f;
			float sqr = ( nodeList[i - 1] + ( length > 0f ? segment / length * along : Vector3.zero ) - av3_LocalPoint ).sqrMagnitude;
			if ( sqr < bestSqr )
			{
				bestSqr = sqr;
				bestDistance = start + along;
			}
			start += length;
		}
		return bestDistance;
	}
}
