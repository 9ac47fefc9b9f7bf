using System;
using UnityEngine;


public class PhysicsTools 
{
    public PhysicsTools()
	{
	}
	
	/// <summary>
	/// The mask holds named layers that collide with ai_Layer. Unnamed layers are left out even if
	/// they collide.
	/// </summary>
	public static int GetCollisionLayerMask(int ai_Layer)
	{
		int li_LayerMask = 0;
		int li_ObjectLayer = ai_Layer;
		for(int i=0; i < 32; ++i)
		{
			if (LayerMask.LayerToName(i) != string.Empty && !Physics.GetIgnoreLayerCollision(li_ObjectLayer, i))
			{
				li_LayerMask = li_LayerMask | ( 1 << (i&31));
			}
		}
		
		return li_LayerMask;
	}
	
	/// <summary>
	///
	/// This function is used to calculate the launch speed of an object
	/// to make a certain height when using a trajcotory algorithm using physics.gravity.
	///
	/// </summary>
	/// <param name="av3_StartPosition">
	/// A <see cref="Vector3"/>
	/// </param>
	/// <param name="av3_Target">
	/// A <see cref="Vector3"/>
	/// </param>
	/// <param name="af_HeightAboveTarget">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="Vector3"/>
	/// </returns>
    public static Vector3 GetLaunchSpeed(Vector3 av3_StartPosition, Vector3 av3_Target, float af_HeightAboveTarget)
	{
		return GetLaunchSpeed(av3_StartPosition, av3_Target, af_HeightAboveTarget, Physics.gravity.magnitude);
	}
	

	/// <summary>
	///
	/// This function is used to calculate the launch speed of an object
	/// to make a certain height when using a trajcotory algorithm using the given gravity.
	///
	/// </summary>
	/// <param name="av3_StartPosition">
	/// A <see cref="Vector3"/>
	/// </param>
	/// <param name="av3_Target">
	/// A <see cref="Vector3"/>
	/// </param>
	/// <param name="af_HeightAboveTarget">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <param name="af_Gravity">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="Vector3"/>
	/// </returns>
    public static Vector3 GetLaunchSpeed(Vector3 av3_StartPosition, Vector3 av3_Target, float af_HeightAboveTarget, float af_Gravity)
    {
        // launchA is the climb from the start to the apex, which sits af_HeightAboveTarget above
        // the target. If the start is above the apex, launchA is negative and Sqrt returns NaN.
        // Gravity must be positive.
        float launchA = af_HeightAboveTarget - (av3_StartPosition.y - av3_Target.y);
        float launchB = af_HeightAboveTarget;

        float timeA = Mathf.Sqrt(2.0f * launchA / af_Gravity);
        float timeB = Mathf.Sqrt(2.0f * launchB / af_Gravity);

        // Rise time plus fall time is the whole flight. With start and target at y 0, height 5 and
        // gravity 10: timeA = timeB = 1, vertical speed 10, and 20 units of XZ distance give 10
        // units/s horizontally.
        float timeSum = timeA + timeB;

        Vector3 vy = Vector3.zero;
        vy.y = af_Gravity * timeA;

        Vector3 xzDist = av3_Target - av3_StartPosition;
        xzDist.y = 0.0f;
        float xzMagnitude = xzDist.magnitude;
        float xzVelocity = xzMagnitude / timeSum;

        // If the target is straight above or below, the normalized zero vector is zero, so only
        // vertical speed is returned.
        Vector3 vxz = xzVelocity * xzDist.normalized;
        vy += vxz;

        return vy;
    }
	
	public static float GetImpulseMagnitude(float af_MassObject1, float af_MassObject2, Vector2 av2_ImpactNormal, Vector2 av2_ImpactVelocity, float af_ImpactElasticity)
	{
		DebugTools.Assert(af_MassObject1 > 0 || af_MassObject2 > 0, "At least one object needs a positive mass");

		// A mass of zero or less counts as immovable, with an inverse mass of 0.
		float objectInverseMass0 = af_MassObject1 <= 0 ? 0.0f : (1.0f / af_MassObject1);
		float objectInverseMass1 = af_MassObject2 <= 0 ? 0.0f : (1.0f / af_MassObject2);

		// Here j = -(1+e)(v·n) / (n·n (1/m1 + 1/m2)). With m1 = m2 = 1, e = 0, v = (0,-2) and n =
		// (0,1): 2 / 2 = 1.
		float impulseNumerator = -(1.0f + af_ImpactElasticity) * Vector2.Dot(av2_ImpactVelocity,av2_ImpactNormal);
		float impulseDenominator = Vector2.Dot(av2_ImpactNormal,av2_ImpactNormal * (objectInverseMass0 + objectInverseMass1));

		return impulseNumerator / impulseDenominator;
	}


	public static bool FixedMoveToMoveTarget(Sellaria_GameObject ao_GameObject, Rigidbody ao_RigidBody, Vector3 av3_MoveTarget, float af_moveSpeed, float af_MinMoveThreshold)
	{
		return FixedMoveToMoveTarget(ao_GameObject,ao_RigidBody,av3_MoveTarget,af_moveSpeed, af_MinMoveThreshold, true);
	}
	
	// Used to follow a target
	public static bool FixedMoveToMoveTarget(Sellaria_GameObject ao_GameObject, Rigidbody ao_RigidBody, Vector3 av3_MoveTarget, float af_MoveSpeed, float af_MinMoveThreshold, bool ab_FaceMovementDirection)
	{
		bool lb_TargetReached = false;
		Vector3 ls_MoveDirection = av3_MoveTarget - ao_GameObject.GetPosition();
		
		float lf_NewMoveSpeed = 0.0f;
		
		float lf_CurrentDistanceToGoal = ls_MoveDirection.magnitude;
		// Within the threshold the target speed stays 0, so the correction below still brakes the
		// body to a stop.
		if(lf_CurrentDistanceToGoal > af_MinMoveThreshold)
		{
			if(ab_FaceMovementDirection)
			{
				Vector3 lv3_FaceDir = ls_MoveDirection;
				ao_GameObject.FaceDirection(lv3_FaceDir);
			}
			
			float lf_MoveSpeedDt = af_MoveSpeed * Time.fixedDeltaTime;
			// Within two steps of the goal, the speed covers half the remaining distance per step.
			// With step 0.02 and speed 5, at 0.15 away the speed is 3.75 and the body moves 0.075.
			if (lf_CurrentDistanceToGoal > 2 * lf_MoveSpeedDt)
			{
                lf_NewMoveSpeed = af_MoveSpeed;
			}
			else
			{
                lf_NewMoveSpeed = lf_CurrentDistanceToGoal * 0.5f / Time.fixedDeltaTime;
			}
		}
        else
		{
			//NOTE : We reached the point, no need to reset the position
            lb_TargetReached = true;
		}
		
		Vector3 newTargetVelocity = lf_NewMoveSpeed * ls_MoveDirection.normalized;

		// VelocityChange ignores mass, so this sets the velocity straight to the target velocity,
		// apart from other forces.
		Vector3 correctVelocity = newTargetVelocity - ao_RigidBody.velocity;

		ao_RigidBody.AddForce(correctVelocity, ForceMode.VelocityChange);

		return lb_TargetReached;
	}

	public static bool FixedMoveToMoveTarget_XZ(Sellaria_GameObject ao_GameObject, Rigidbody ao_RigidBody, Vector3 av3_MoveTarget, float af_moveSpeed, float af_MinMoveThreshold)
	{
		return FixedMoveToMoveTarget_XZ(ao_GameObject,ao_RigidBody,av3_MoveTarget,af_moveSpeed, af_MinMoveThreshold, true);
	}

	// Used to follow a target
	public static bool FixedMoveToMoveTarget_XZ(Sellaria_GameObject ao_GameObject, Rigidbody ao_RigidBody, Vector3 av3_MoveTarget, float af_MoveSpeed, float af_MinMoveThreshold,bool ab_FaceMovementDirection)
	{
		bool lb_TargetReached = false;
		Vector3 ls_MoveDirection = av3_MoveTarget - ao_GameObject.GetPosition();	
		// Flattened so that facing and movement stay in the XZ plane.
		ls_MoveDirection.y = 0;

		float lf_NewMoveSpeed = 0.0f;

		float lf_SellariaCurrentDistanceToGoal = VectorTools.DistanceBetween_XZ(ao_GameObject.GetPosition(),av3_MoveTarget);
		if(lf_SellariaCurrentDistanceToGoal > af_MinMoveThreshold)
		{
			if(ab_FaceMovementDirection)
			{
				Vector3 lv3_FaceDir = ls_MoveDirection;
				ao_GameObject.FaceDirection_XZ(lv3_FaceDir);
			}
			
			float lf_MoveSpeedDt = af_MoveSpeed * Time.fixedDeltaTime;
			if (lf_SellariaCurrentDistanceToGoal > 2 * lf_MoveSpeedDt)
			{
				lf_NewMoveSpeed = af_MoveSpeed;
			}
			else
			{
				lf_NewMoveSpeed = lf_SellariaCurrentDistanceToGoal * 0.5f / Time.fixedDeltaTime;
			}
		}
		else
		{
			//NOTE : We reached the point, no need to reset the position
			lb_TargetReached = true;
		}

		Vector3 newTargetVelocity = lf_NewMoveSpeed * ls_MoveDirection.normalized;
		
		Vector3 correctVelocity = newTargetVelocity - ao_RigidBody.velocity;
		// The vertical velocity is left untouched, so gravity and jumps still act.
		correctVelocity.y = 0;

		ao_RigidBody.AddForce(correctVelocity, ForceMode.VelocityChange);

		return lb_TargetReached;
	}


	public static bool FixedMoveToMoveTarget(Sellaria_GameObject ao_GameObject, Vector3 av3_MoveTarget, float af_moveSpeed, float af_MinMoveThreshold)
	{
		return FixedMoveToMoveTarget(ao_GameObject,av3_MoveTarget,af_moveSpeed, af_MinMoveThreshold, true);
	}
	
	// Used to follow a target
	public static bool FixedMoveToMoveTarget(Sellaria_GameObject ao_GameObject, Vector3 av3_MoveTarget, float af_MoveSpeed, float af_MinMoveThreshold, bool ab_FaceMovementDirection)
	{
		bool lb_TargetReached = false;
		Vector3 ls_MoveDirection = av3_MoveTarget - ao_GameObject.GetPosition();

		float lf_NewMoveSpeed = 0.0f;
		
		float lf_CurrentDistanceToGoal = ls_MoveDirection.magnitude;
		if(lf_CurrentDistanceToGoal > af_MinMoveThreshold)
		{
			if(ab_FaceMovementDirection)
			{
				Vector3 lv3_FaceDir = ls_MoveDirection;
				ao_GameObject.FaceDirection(lv3_FaceDir);
			}
			
			float lf_MoveSpeedDt = af_MoveSpeed * Time.fixedDeltaTime;
			if (lf_CurrentDistanceToGoal > 2 * lf_MoveSpeedDt)
			{
				lf_NewMoveSpeed = af_MoveSpeed;
			}
			else
			{
				lf_NewMoveSpeed = lf_CurrentDistanceToGoal * 0.5f / Time.fixedDeltaTime;
			}
		}
		else
		{
			//NOTE : We reached the point, no need to reset the position
			lb_TargetReached = true;
		}
		
		Vector3 newTargetVelocity = lf_NewMoveSpeed * ls_MoveDirection.normalized;
		
		// No rigidbody here; the position is set directly with the same speed rule, and it does
		// not move once reached.
		Vector3 lv3_Desiredpos = ao_GameObject.GetPosition();
		lv3_Desiredpos += newTargetVelocity * Time.fixedDeltaTime;
		ao_GameObject.SetPosition(lv3_Desiredpos);

		return lb_TargetReached;
	}
};
