using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A track block: its splines (plain point lists in the block's local space, one per SplineType)
/// and the zones it may appear in. The first spline is the block's reference line: the
/// TrackGenerator joins the next block's reference line to the end of this one. The generator
/// links each block to its neighbours so a SplineFollowerData can run on from one to the next.
/// </summary>
public class PathComponent : MonoBehaviour
{
	public List<SplineData> Splines = new List<SplineData>();

	/// <summary>
	/// The zones this block belongs to, one bit per zone id (bit 0 is zone 1), matched against
	/// TrackGenerator.WantedEnvironment.
	/// </summary>
	public int EnvironmentMask = ~0;

	private PathComponent mo_NextPathComponent;
	private PathComponent mo_PreviousPathComponent;
	private Spawnable[] mto_Spawnables;

	public PathComponent NextPathComponent
	{
		get { return mo_NextPathComponent; }
		set { mo_NextPathComponent = value; }
	}

	public PathComponent PreviousPathComponent
	{
		get { return mo_PreviousPathComponent; }
		set { mo_PreviousPathComponent = value; }
	}

	/// <summary>
	/// The block's spline of the type. A block without one gives its reference spline when
	/// ab_UseDefault is set, else null.
	/// </summary>
	public SplineData GetSpline( SplineType ae_Type, bool ab_UseDefault )
	{
		foreach ( SplineData spline in Splines )
		{
			if ( spline.Type == ae_Type )
			{
				return spline;
			}
		}

		if ( ab_UseDefault && Splines.Count > 0 )
		{
			return Splines[0];
		}
		return null;
	}

	public SplineData GetReferenceSpline()
	{
		return Splines.Count > 0 ? Splines[0] : null;
	}

	public Vector3 GetWorldPosition( SplineData ao_Spline, float af_Distance )
	{
		return transform.TransformPoint( ao_Spline.GetLocalPosition( af_Distance ) );
	}

	public float GetNearestDistance( SplineData ao_Spline, Vector3 av3_WorldPoint )
	{
		return ao_Spline.GetNearestDistance( transform.InverseTransformPoint( av3_WorldPoint ) );
	}

	/// <summary>
	/// Places this block so that its reference line starts where the previous block's ends, heading
	/// the same way, turned by the extra local rotation; with no previous block, at the origin given.
	/// </summary>
	public void AttachAfter( PathComponent ao_Previous, Vector3 av3_Origin, Quaternion ao_Origin, Vector3 av3_LocalRotationEulerAngles )
	{
		Vector3 joinPosition = av3_Origin;
		Quaternion joinRotation = ao_Origin;
		if ( ao_Previous != null && ao_Previous.GetReferenceSpline() != null )
		{
			SplineData previous = ao_Previous.GetReferenceSpline();
			float end = previous.GetMaxSplineDistance();
			joinPosition = ao_Previous.GetWorldPosition( previous, end );
			joinRotation = ao_Previous.transform.rotation * Quaternion.LookRotation( previous.GetLocalDirection( end ) );
		}
		joinRotation = joinRotation * Quaternion.Euler( av3_LocalRotationEulerAngles );

		SplineData own = GetReferenceSpline();
		Vector3 startLocal = Vector3.zero;
		Quaternion startRotation = Quaternion.identity;
		if ( own != null )
		{
			startLocal = own.GetLocalPosition( 0f );
			startRotation = Quaternion.LookRotation( own.GetLocalDirection( 0f ) );
		}

		transform.rotation = joinRotation * Quaternion.Inverse( startRotation );
		transform.position = joinPosition - transform.rotation * startLocal;
	}

	/// <summary>
	/// Puts the block's own spawners and spawnables (those it was made with) to use.
	/// </summary>
	public void ReinitSpawnables()
	{
		if ( mto_Spawnables == null )
		{
			mto_Spawnables = GetComponentsInChildren<Spawnable>();
		}

		foreach ( Spawnable spawnable in mto_Spawnables )
		{
			if ( spawnable != null )
			{
				spawnable.Reinit();
			}
		}
	}
}
