using UnityEngine;

/// <summary>
/// Base of the moving game characters: position and facing of the object's transform.
/// </summary>
public class Sellaria_GameObject : MonoBehaviour
{
	public virtual Vector3 GetPosition()
	{
		return transform.position;
	}

	public virtual void SetPosition( Vector3 av3_Position )
	{
		transform.position = av3_Position;
	}

	/// <summary>
	/// Turns the object to look along the direction; a zero direction changes nothing.
	/// </summary>
	public virtual void FaceDirection( Vector3 av3_Direction )
	{
		if ( av3_Direction.sqrMagnitude > 0f )
		{
			transform.rotation = Quaternion.LookRotation( av3_Direction );
		}
	}

	/// <summary>
	/// Turns the object to look along the direction flattened on the XZ plane, so it stays upright.
	/// </summary>
	public virtual void FaceDirection_XZ( Vector3 av3_Direction )
	{
		av3_Direction.y = 0f;
		FaceDirection( av3_Direction );
	}
}
