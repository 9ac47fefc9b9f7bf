using UnityEngine;

/// <summary>
/// Moves a character's non-kinematic body by its Rigidbody's velocity with gravity, and keeps it on
/// the ground height given by its owner (the track under it): the small part of the physics that
/// the Chase Archie hero rests on (jump arcs, runs pushed by SplineFollowerPhysic). Disabled while
/// the body is moved by hand (pounce, fall).
/// </summary>
public class RigidBodyFollower : MonoBehaviour
{
	public const float kGravity = 25.0f;
	private const float kGroundTolerance = 0.05f;

	/// <summary>
	/// Height of the ground under the body, set by its owner every frame.
	/// </summary>
	public float GroundHeight;

	private Rigidbody _rigidBody;

	public bool IsGrounded
	{
		get { return transform.position.y <= GroundHeight + kGroundTolerance && (Body == null || Body.velocity.y <= 0.0f); }
	}

	private Rigidbody Body
	{
		get
		{
			if (_rigidBody == null)
				_rigidBody = GetComponent<Rigidbody>();
			return _rigidBody;
		}
	}

	private void FixedUpdate()
	{
		if (Body == null || Body.isKinematic)
			return;

		float dt = Time.fixedDeltaTime;
		Vector3 velocity = Body.velocity;
		Vector3 position = transform.position;

		if (position.y > GroundHeight + kGroundTolerance || velocity.y > 0.0f)
			velocity.y -= kGravity * dt;

		position += velocity * dt;
		if (position.y <= GroundHeight)
		{
			position.y = GroundHeight;
			if (velocity.y < 0.0f)
				velocity.y = 0.0f;
		}

		Body.velocity = velocity;
		transform.position = position;
	}
}
