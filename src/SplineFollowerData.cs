using UnityEngine;

/// <summary>
/// A position along a track block's spline: the block, the spline type followed and the distance
/// from the spline's start. Moving past the end of a block runs on into the next block the
/// TrackGenerator linked to it (ChangeBlockCallBack tells of the change). A forced spline type,
/// while enabled, replaces the followed one.
/// </summary>
public class SplineFollowerData
{
	public delegate void ChangeBlockDelegate( PathComponent oldPathComponent, PathComponent newPathComponent );

	/// <summary>
	/// Raised when the follower enters another block; Init raises it with a null old block.
	/// </summary>
	public event ChangeBlockDelegate ChangeBlockCallBack;

	private PathComponent mo_Path;
	private SplineType me_SplineType;
	private SplineType me_ForcedSplineType;
	private bool mb_ForceSpline;
	private float mf_SplineDistance;

	/// <summary>
	/// Side offset of the positions given, to the right of the spline's way (a lane beside it).
	/// </summary>
	public float LateralOffset;

	public void Init( SplineType ae_SplineType, PathComponent ao_Path, float af_Distance )
	{
		me_SplineType = ae_SplineType;
		mb_ForceSpline = false;
		mo_Path = ao_Path;
		mf_SplineDistance = 0f;
		RaiseChangeBlock( null, ao_Path );
		Advance( af_Distance );
	}

	/// <summary>
	/// The spline type followed: the forced one while forced. Setting it changes the normal type and
	/// keeps the place along the block.
	/// </summary>
	public SplineType SplineType
	{
		get { return mb_ForceSpline ? me_ForcedSplineType : me_SplineType; }
		set
		{
			float ratio = Ratio;
			me_SplineType = value;
			SetRatio( ratio );
		}
	}

	/// <summary>
	/// Distance from the start of the current block's spline.
	/// </summary>
	public float SplineDistance
	{
		get { return mf_SplineDistance; }
	}

	/// <summary>
	/// How far along the current block's spline, from 0 to 1.
	/// </summary>
	public float Ratio
	{
		get
		{
			SplineData spline = GetSpline();
			float length = spline != null ? spline.GetMaxSplineDistance() : 0f;
			return length > 0f ? mf_SplineDistance / length : 0f;
		}
	}

	public PathComponent GetPath()
	{
		return mo_Path;
	}

	/// <summary>
	/// True when the follower is on the block; IsPath(null) is true when it has no (live) block.
	/// </summary>
	public bool IsPath( PathComponent ao_Path )
	{
		return mo_Path == ao_Path;
	}

	public SplineData GetSpline()
	{
		if ( mo_Path == null )
		{
			return null;
		}
		return mo_Path.GetSpline( SplineType, true );
	}

	public Vector3 GetCurrentPosition()
	{
		SplineData spline = GetSpline();
		if ( spline == null )
		{
			return Vector3.zero;
		}
		Vector3 side = VectorTools.TurnBy( mo_Path.transform.rotation * spline.GetLocalDirection( mf_SplineDistance ), Vector3.up, 90f );
		return mo_Path.GetWorldPosition( spline, mf_SplineDistance ) + side * LateralOffset;
	}

	/// <summary>
	/// Moves the follower af_Step further along (into the next blocks if need be; it stops at the
	/// end of the last one) and returns the new position.
	/// </summary>
	public Vector3 GetNextPosition( float af_Step )
	{
		Advance( af_Step );
		return GetCurrentPosition();
	}

	public void EnableForceSplineSystem( SplineType ae_SplineType )
	{
		float ratio = Ratio;
		me_ForcedSplineType = ae_SplineType;
		mb_ForceSpline = true;
		SetRatio( ratio );
	}

	public void DisableForceSplineSystem()
	{
		float ratio = Ratio;
		mb_ForceSpline = false;
		SetRatio( ratio );
	}

	public void SetNearestPosition( Vector3 av3_WorldPosition )
	{
		SetNearestPosition( av3_WorldPosition, 0f );
	}

	/// <summary>
	/// Moves the follower to the point of its spline nearest to the position, looking in the
	/// current block and its neighbours, then af_AddDistance further along.
	/// </summary>
	public void SetNearestPosition( Vector3 av3_WorldPosition, float af_AddDistance )
	{
		if ( mo_Path == null )
		{
			return;
		}

		PathComponent bestPath = mo_Path;
		float bestDistance = mf_SplineDistance;
		float bestSqr = float.MaxValue;
		PathComponent[] candidates = new PathComponent[] { mo_Path.PreviousPathComponent, mo_Path, mo_Path.NextPathComponent };
		foreach ( PathComponent path in candidates )
		{
			if ( path == null )
			{
				continue;
			}
			SplineData spline = path.GetSpline( SplineType, true );
			if ( spline == null )
			{
				continue;
			}
			float distance = path.GetNearestDistance( spline, av3_WorldPosition );
			float sqr = ( path.GetWorldPosition( spline, distance ) - av3_WorldPosition ).sqrMagnitude;
			if ( sqr < bestSqr )
			{
				bestSqr = sqr;
				bestPath = path;
				bestDistance = distance;
			}
		}

		SetPath( bestPath );
		mf_SplineDistance = bestDistance;
		Advance( af_AddDistance );
	}

	/// <summary>
	/// Takes the other follower's block and place along it (as a ratio), keeping this one's spline
	/// type.
	/// </summary>
	public void MimeDatas( SplineFollowerData ao_Other )
	{
		if ( ao_Other == null || ao_Other.GetPath() == null )
		{
			return;
		}
		float ratio = ao_Other.Ratio;
		SetPath( ao_Other.GetPath() );
		SetRatio( ratio );
	}

	private void SetRatio( float af_Ratio )
	{
		SplineData spline = GetSpline();
		mf_SplineDistance = spline != null ? af_Ratio * spline.GetMaxSplineDistance() : 0f;
	}

	private void SetPath( PathComponent ao_Path )
	{
		if ( mo_Path != ao_Path )
		{
			PathComponent old = mo_Path;
			mo_Path = ao_Path;
			RaiseChangeBlock( old, ao_Path );
		}
	}

	private void Advance( float af_Step )
	{
		mf_SplineDistance = Mathf.Max( mf_SplineDistance + af_Step, 0f );

		SplineData spline = GetSpline();
		while ( spline != null && mf_SplineDistance > spline.GetMaxSplineDistance() )
		{
			PathComponent next = mo_Path.NextPathComponent;
			if ( next == null || next.GetSpline( SplineType, true ) == null )
			{
				mf_SplineDistance = spline.GetMaxSplineDistance();
				break;
			}
			mf_SplineDistance -= spline.GetMaxSplineDistance();
			SetPath( next );
			spline = GetSpline();
		}
	}

	private void RaiseChangeBlock( PathComponent ao_Old, PathComponent ao_New )
	{
		if ( ChangeBlockCallBack != null )
		{
			ChangeBlockCallBack( ao_Old, ao_New );
		}
	}
}
