using UnityEngine;

/// <summary>
/// Vector helpers: steering with bounded acceleration, XZ-plane measures and turns.
/// </summary>
public static class VectorTools
{
	/// <summary>
	/// Gives the velocity change (acceleration already multiplied by dt) that steers currentSpeed
	/// toward the speed that reaches target: at most maxSpeed, slow enough to brake with
	/// maxAcceleration before the target, and not overshooting it in one step. The change is at
	/// most maxAcceleration * dt long.
	/// </summary>
	public static void MoveToPosition3D( Vector3 currentPosition, Vector3 targetPosition, Vector3 currentSpeed, float maxAcceleration, float maxSpeed, float dt, out Vector3 acceleration )
	{
		Vector3 toTarget = targetPosition - currentPosition;
		float distance = toTarget.magnitude;

		Vector3 wantedSpeed = Vector3.zero;
		if ( distance > 0f && dt > 0f )
		{
			float speed = Mathf.Min( maxSpeed, Mathf.Sqrt( 2f * maxAcceleration * distance ) );
			speed = Mathf.Min( speed, distance / dt );
			wantedSpeed = toTarget / distance * speed;
		}

		Vector3 change = wantedSpeed - currentSpeed;
		float maxChange = maxAcceleration * dt;
		if ( change.magnitude > maxChange )
		{
			change = change.normalized * maxChange;
		}
		acceleration = change;
	}

	/// <summary>
	/// The same step, applied to speed.
	/// </summary>
	public static void MoveToPosition3D( Vector3 currentPosition, Vector3 targetPosition, ref Vector3 speed, float maxAcceleration, float maxSpeed, float dt )
	{
		Vector3 acceleration;
		MoveToPosition3D( currentPosition, targetPosition, speed, maxAcceleration, maxSpeed, dt, out acceleration );
		speed += acceleration;
	}

	/// <summary>
	/// The direction's angle counterclockwise from +x, in degrees from 0 to 360 (up is 90).
	/// </summary>
	public static float GetAbsoluteAngle( Vector2 direction )
	{
		float angle = Mathf.Atan2( direction.y, direction.x ) * Mathf.Rad2Deg;
		if ( angle < 0f )
		{
			angle += 360f;
		}
		return angle;
	}

	public static Vector2 Vector3ToXZVector2( Vector3 v )
	{
		return new Vector2( v.x, v.z );
	}

	public static float DistanceBetween_XZ( Vector3 a, Vector3 b )
	{
		return Vector3ToXZVector2( a - b ).magnitude;
	}

	/// <summary>
	/// Moves from toward to in the XZ plane by at most step; y is kept.
	/// </summary>
	public static Vector3 MoveToward_XZ( Vector3 from, Vector3 to, float step )
	{
		Vector2 delta = Vector3ToXZVector2( to - from );
		float distance = delta.magnitude;
		if ( distance <= step || distance <= 0f )
		{
			return new Vector3( to.x, from.y, to.z );
		}
		Vector2 move = delta / distance * step;
		return new Vector3( from.x + move.x, from.y, from.z + move.y );
	}

	/// <summary>
	/// Rotates v by degrees around axis.
	/// </summary>
	public static Vector3 TurnBy( Vector3 v, Vector3 axis, float degrees )
	{
		return Quaternion.AngleAxis( degrees, axis ) * v;
	}
}
