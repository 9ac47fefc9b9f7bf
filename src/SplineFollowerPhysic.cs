using UnityEngine;

/// <summary>
/// Moves a Sellaria_GameObject toward a target read from SplineFollowerData. It either sets the
/// position directly (kinematic) or drives it through PhysicsTools with a Rigidbody.
/// </summary>
public class SplineFollowerPhysic
{
    // STOP condition
    const float kf_StopMovementDistance = 0.01f;
    /// <summary>
    /// Multiplies run speed in the look-ahead distance handed to GetNextPosition (see
    /// ComputeNextPosition).
    /// </summary>
    const float kf_MoveStep = 2f;
    
    
    Sellaria_GameObject mo_Object; 
    
    SplineFollowerData mo_SplineFollowerData;

    public bool IsKinematic;
    Vector3 mv3_TargetPosition = Vector3.zero;
    Vector3 mv3_NextPosition = Vector3.zero;
    Vector3 mv3_PreviousPosition = Vector3.zero;
    public bool IgnoreY = true;


    public SplineFollowerPhysic(Sellaria_GameObject character, SplineFollowerData ao_SplineFollowerData)
    {
        mo_Object = character;
        mo_SplineFollowerData = ao_SplineFollowerData;
    }

    //if start position not set on creation.
    public void Init()
    {
        // All three positions start at the current spline point, so the first step measures its
        // distance from there.
        mv3_NextPosition = mo_SplineFollowerData.GetCurrentPosition();
        mv3_PreviousPosition = mv3_NextPosition;
        mv3_TargetPosition = mv3_NextPosition;
    }

    public Vector3 TargetPosition
    {
        get
        {
            return mv3_TargetPosition;
        }
    }

    public void Update(float af_FollowDistance)
    {
    }

    // Distance is the distance between (splines) 2 follower
    // Note : -dsitance between all follower along the spline is set on splinefollower editor
    //        -move on a spline a fow distance, the move speed from agent needs to be thaken into account.
    // Good to know :
    // The factor is computed ONLY when the distance between agent is less than follow distance.
    // This will keep agent to move => Without this condition a slow agent could not move toward a fast one !
    public bool FixedExecute(float af_FollowDistance, float af_RunSpeed, Rigidbody ao_RigidBody)
    {
        return FixedExecute(af_FollowDistance, af_RunSpeed, ao_RigidBody, true);
    }

    public bool FixedExecute(float af_FollowDistance, float af_RunSpeed, Rigidbody ao_RigidBody, bool ab_FaceMoveDirection)
    {
        return FixedExecute( af_FollowDistance,  af_RunSpeed,  ao_RigidBody,  ab_FaceMoveDirection, 0);
    }

    public bool FixedExecute(float af_FollowDistance, float af_RunSpeed, Rigidbody ao_RigidBody, bool ab_FaceMoveDirection, float af_TangentialOffset)
    {
        // The target is advanced before the position difference is taken, so this step heads for
        // the new target. It only advances while the object is within follow distance.
        bool valid = ComputeNextPosition(af_FollowDistance, Time.fixedDeltaTime, af_RunSpeed, af_TangentialOffset);

        float rf_DefaultRunSpeed = af_RunSpeed;
        Vector3 lv3_DiffPosition = mv3_TargetPosition - mo_Object.GetPosition();

        if(IsKinematic)
        {
            if(IgnoreY)
            {
                lv3_DiffPosition.y = 0;
            }
            
            // The step is speed times the fixed step, at most the distance left. Speed 5 at 0.02 s
            // moves 0.1 units. A zero difference normalizes to zero, so the object stays put.
            Vector3 lv3_Increment = lv3_DiffPosition.normalized * Mathf.Min(rf_DefaultRunSpeed * Time.fixedDeltaTime, lv3_DiffPosition.magnitude);
            Vector3 lv3_NextPosition = mo_Object.GetPosition()+ lv3_Increment;
            mo_Object.SetPosition(lv3_NextPosition);
            
            // Facing only changes when the target is farther than the stop distance, so a
            // near-zero direction never turns the object.
            if (ab_FaceMoveDirection && lv3_DiffPosition.magnitude  > Archie_Data.Instance.StopMovementDistance)
            {
                if(IgnoreY)
                {
                    mo_Object.FaceDirection_XZ(lv3_DiffPosition.normalized);
                }
                else
                {
                    mo_Object.FaceDirection(lv3_DiffPosition.normalized);
                }
            }
        }
        else
        {
            if(IgnoreY)
            {
                lv3_DiffPosition.y = 0;
            }

            // The physics target is set one full run speed beyond the object along the direction.
            // Stopping is left to PhysicsTools with StopMovementDistance.
            Vector3 moveVector = lv3_DiffPosition.normalized * rf_DefaultRunSpeed;
            
            Vector3 lv3_NextPosition = mo_Object.GetPosition() + moveVector;
            if(IgnoreY)
            {
                PhysicsTools.FixedMoveToMoveTarget_XZ(mo_Object, ao_RigidBody, lv3_NextPosition, rf_DefaultRunSpeed, Archie_Data.Instance.StopMovementDistance, ab_FaceMoveDirection); 
            }
            else
            {
                PhysicsTools.FixedMoveToMoveTarget(mo_Object, ao_RigidBody, lv3_NextPosition, rf_DefaultRunSpeed, Archie_Data.Instance.StopMovementDistance, ab_FaceMoveDirection); 
            }
        }
        return valid;        
    }


    public bool ComputeNextPosition(float followDistance, float time, float af_RunSpeed, float af_TangentialOffset)
    {
        return ComputeNextPosition(followDistance, time, af_RunSpeed, af_TangentialOffset, false);
    }

    //this returns true if the spline wasnt too far and it kept going, else false.
    public bool ComputeNextPosition(float followDistance, float time, float af_RunSpeed, float af_TangentialOffset, bool force)
    {
        // Only the XZ distance is checked, whatever IgnoreY is. force skips the check entirely.
        // When the check fails, no position changes and false is returned.
        if (force || (VectorTools.Vector3ToXZVector2(mo_Object.GetPosition() - mv3_TargetPosition).magnitude  < followDistance + 0.001f /*Because of a lack of good calcul, we lost 1mm per computation*/))
        {
            mv3_PreviousPosition = mv3_NextPosition;
            // Look-ahead example: speed 5, follow 1, time 0.02 gives (5*2+1)*0.02 = 0.22 units
            // along the spline.
            mv3_NextPosition = mo_SplineFollowerData.GetNextPosition((af_RunSpeed * kf_MoveStep + followDistance) * time);
            // The step direction is turned 90 degrees about up and scaled by the offset, so the
            // sign picks the side. If next equals previous, the direction is zero and no offset is
            // added.
            if( Mathf.Abs(af_TangentialOffset) > 0 )
            {
                Vector3 lv3_TmpNextMove = (mv3_NextPosition - mv3_PreviousPosition).normalized;
                lv3_TmpNextMove = VectorTools.TurnBy(lv3_TmpNextMove, Vector3.up, 90);
                lv3_TmpNextMove *= af_TangentialOffset;
                mv3_TargetPosition = mv3_NextPosition + lv3_TmpNextMove;
            }
            else
            {
                mv3_TargetPosition = mv3_NextPosition;
            }
            
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the next position is rewritten. Target and previous positions keep their values until
    /// the next ComputeNextPosition.
    /// </summary>
    public void Reset()
    {
        mv3_NextPosition = mo_SplineFollowerData.GetNextPosition(0);
    }
}
