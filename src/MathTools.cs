using UnityEngine;

public class MathTools 
{
	
	/// <summary>
	/// Go to value is a linear lerp. It will increase currentValue by value speed
	/// Has currentValue reached targeValue returns true
	/// </summary>
	/// <returns><c>true</c> if this instance go to value the specified currentValue targetValue speed; otherwise, <c>false</c>.</returns>
	/// <param name="currentValue">Current value.</param>
	/// <param name="targetValue">Target value.</param>
	/// <param name="speed">Speed.</param>
	public static bool GoToValue( ref float currentValue, float targetValue, float speed )
	{
		//Variable definition
		float sign = Mathf.Sign(targetValue-currentValue);
		// The step is |speed| toward the target; the sign of speed is ignored. From 0 to 1 at
		// speed 0.3 the values are 0.3, 0.6, 0.9, then 1 with true returned.
		float deltaValue = Mathf.Abs(speed) * sign;
		
		// Snaps when a step would reach or pass the target. When the value already equals the
		// target, it returns true at once.
		if(Mathf.Abs(deltaValue)>=Mathf.Abs(targetValue-currentValue))
		{
			// assure that we correctly handle target overshoot
			currentValue = targetValue;
			
			return true;
		}
		else
		{
			// increase value by a delta
			currentValue += deltaValue;
			
			return false;
		}
	}
	
	public static bool GoToValue( ref Color currentValue, Color targetValue, float speed )
	{
		bool isTargetReached = false;
		
		//Variable definition
		Vector4 currentValueVector = new Vector4(currentValue.r,currentValue.g,currentValue.b,currentValue.a);
		Vector4 targetValueVector = new Vector4(targetValue.r,targetValue.g,targetValue.b,targetValue.a);
		// As for a float, the step is |speed| toward the target, here along the gap in r, g, b, a.
		Vector4 deltaValue = (targetValueVector - currentValueVector).normalized * Mathf.Abs(speed);
		
		if(deltaValue.sqrMagnitude >= (targetValueVector - currentValueVector).sqrMagnitude)
		{
			// assure that we correctly handle target overshoot 
			currentValueVector = targetValueVector;
			
			isTargetReached = true;
		}
		else
		{
			currentValueVector += deltaValue;
			
			isTargetReached = false;
		}
		
		currentValue.r = currentValueVector.x;
		currentValue.g = currentValueVector.y;
		currentValue.b = currentValueVector.z;
		currentValue.a = currentValueVector.w;
		
		return isTargetReached;
	}

	/// <summary>
	/// Go to value is a linear ease lerp. It will increase currentValue by value speed
	/// Has currentValue reached targeValue returns true
	/// </summary>
	/// <returns>true if targetValue is reached</returns>
	/// <param name="currentValue">Current value.</param>
	/// <param name="targetValue">Target value.</param>
	/// <param name="currentSpeed">Speed.</param>
	/// <param name="acceleration">Acceleration.</param>
	/// <param name="maxSpeed">Maximum speed.</param>
	public static bool GoToValue( float currentValue, float targetValue, ref float currentSpeed, float acceleration, float maxSpeed, float deltaTime )
	{
		// This overload only updates currentSpeed; the caller moves the value itself.
		bool isTargetReached = false;
		
		//Get current deceleration timing
		float decelerationTiming = Mathf.Abs( (currentSpeed / acceleration) * currentSpeed );
		float speedSign = Mathf.Sign( currentSpeed );
		
		//Get current delta to target value
		float deltaToTarget = targetValue - currentValue;
		float deltaToTargetAbsolute = Mathf.Abs( deltaToTarget );
		float deltaSign = Mathf.Sign( deltaToTarget );
		
		//Determine if we should apply acceleration or deceleration
		bool acceleratedMovement = speedSign * deltaSign > 0;
		bool applyDeceleration = acceleratedMovement && decelerationTiming > deltaToTargetAbsolute;
		float speedChange = 0f;
		
		//Determine new speed
		if ( applyDeceleration )
		{
			// speedChange is added to currentSpeed at the end.
			speedChange = - acceleration * deltaTime * deltaSign;
		}
		else
		{
			speedChange = acceleration * deltaTime * deltaSign;
			
			// The clamp runs before the change is added, so speed can end up to acceleration *
			// deltaTime above maxSpeed.
			if ( Mathf.Abs( currentSpeed ) > maxSpeed )
			{
				currentSpeed = maxSpeed * Mathf.Sign( currentSpeed );
			}
		}
		
		//Let's make the value easing to the destination point, especially to snap to it and leave the travel
		float easeRange = maxSpeed * deltaTime * 0.1f;
		float easeSpeed = acceleration * deltaTime * 0.1f;
		
		if ( ( deltaToTargetAbsolute < easeRange && ( currentSpeed + speedChange < easeSpeed ) ) || speedChange * deltaTime > deltaToTargetAbsolute )
		{
			isTargetReached = true;
			// On snap the speed is cancelled out, so it ends at exactly 0.
			speedChange = -currentSpeed;
		}
		
		currentSpeed = currentSpeed + speedChange;
		
		return isTargetReached;
	}
}
