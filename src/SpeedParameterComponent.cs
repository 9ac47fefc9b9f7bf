using UnityEngine;

/// <summary>
/// class to set speed parameter as a component, each object could have their own speed parameters
/// </summary>
[System.Serializable]
public class SpeedParameterComponent : MonoBehaviour
{
	/// <summary>
	/// Info hands out this same object, so changing its fields through Info changes this component.
	/// </summary>
	[SerializeField]
	SpeedParameterInfo _infos;
	
	
	/// <summary>
	/// Access to the speed info values 
	/// </summary>
	/// <value>SpeedParameterInfo class containing the values of the speed parameter equation.</value>
	public SpeedParameterInfo Info
	{
		get{ return _infos;}
	}
	
	/// <summary>
	/// Set the speed parameter equation from another speed parameter 
	/// </summary>
	/// <param name="speedParameter">Is the speedparameter you want to copy in the current object.</param>
	public void CopyFrom(SpeedParameterComponent speedParameter)
	{
		// Copies values into the existing _infos, so the two components stay independent
		// afterwards.
		_infos.CopyFrom(speedParameter.Info);
	}
	
	/// <summary>
	/// Lerps the speed parameter values between two speedparameter values.
	/// </summary>
	/// <param name="speedParameterFrom">Starting value of the lerp</param>
	/// <param name="speedParameterTo">Ending value of the lerp</param>
	/// <param name="_timeTransitionToLerp">(0f-1f float) is the amount of progression in the transition.</param>
	public void LerpSpeed(SpeedParameterComponent speedParameterFrom, SpeedParameterComponent speedParameterTo, float _timeTransitionToLerp)
	{
		_infos.LerpSpeed(speedParameterFrom.Info, speedParameterTo.Info, _timeTransitionToLerp);
	}
	
	/// <summary>
	/// Compute the speed of a speed parameter based on a distance e.g : speed = Quadratic * distance^2 + Linear * distance + Constant.
	/// </summary>
	/// <returns>The speed.</returns>
	/// <param name="distance">Distance in float you want to calculate the speed at.</param>
	public float ComputeSpeed(float distance)
	{
		// Quadratic 0.001, Linear 0.1, Constant 5 at distance 100 gives 10 + 10 + 5 = 25.
		return _infos.SpeedQuadratic * distance * distance + _infos.SpeedLinear * distance + _infos.SpeedConstant;
	}
}
