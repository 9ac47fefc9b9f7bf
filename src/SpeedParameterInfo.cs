using UnityEngine;

/// <summary>
/// Class containing the values of the speed equation of a Speed Parameter. 
/// </summary>
[System.Serializable]
public class SpeedParameterInfo
{
	/// <summary>
	/// Coefficients of speed = Quadratic * d^2 + Linear * d + Constant, which
	/// SpeedParameterComponent.ComputeSpeed evaluates. SpeedConstant has no initializer but still
	/// starts at 0 like any float field.
	/// </summary>
	public float SpeedQuadratic = 0f;
	public float SpeedLinear = 0f;
	public float SpeedConstant;
	
	public SpeedParameterInfo()
	{
		
	}
	
	/// <summary>
	/// Constructor to set all the speed parameters
	/// </summary>
	/// <param name="speedQuadratic">Speed quadratic.</param>
	/// <param name="speedLinear">Speed linear.</param>
	/// <param name="speedConstant">Speed constant.</param>
	public SpeedParameterInfo(float speedQuadratic, float speedLinear, float speedConstant)
	{
		SpeedQuadratic = speedQuadratic;
		SpeedLinear = speedLinear;
		SpeedConstant = speedConstant;
	}
	
	/// <summary>
	/// Set all the parameters from another speedparameterinfo
	/// </summary>
	/// <param name="speedParameterInfo">Speed parameter info.</param>
	public void CopyFrom(SpeedParameterInfo speedParameterInfo)
	{
		// Copies values, not the reference, so later edits to the source leave this instance
		// unchanged.
		SpeedQuadratic = speedParameterInfo.SpeedQuadratic;
		SpeedLinear = speedParameterInfo.SpeedLinear;
		SpeedConstant = speedParameterInfo.SpeedConstant;
	}
	
	/// <summary>
	/// Lerp the value e.g : _speed.LerpSpeed(_fromSpeed,_toSpeed,0.5f) it will set the _speed value at 50% between _fromSpeed and _toSpeed.
	/// </summary>
	/// <param name="speedParameterFrom">Starting value of the lerp</param>
	/// <param name="speedParameterTo">Ending value of the lerp</param>
	/// <param name="_timeTransitionToLerp">Time calculated for the lerp from 0 to 1 (0 = start, 1 = end).</param>
	public void LerpSpeed(SpeedParameterInfo speedParameterFrom, SpeedParameterInfo speedParameterTo, float _timeTransitionToLerp)
	{
		// Each coefficient is lerped on its own, and Mathf.Lerp clamps t to 0..1. From (0, 2, 10)
		// to (1, 4, 20) at 0.5 gives (0.5, 3, 15).
		SpeedQuadratic = Mathf.Lerp(speedParameterFrom.SpeedQuadratic, speedParameterTo.SpeedQuadratic, _timeTransitionToLerp);
		SpeedLinear = Mathf.Lerp(speedParameterFrom.SpeedLinear, speedParameterTo.SpeedLinear, _timeTransitionToLerp);
		SpeedConstant = Mathf.Lerp(speedParameterFrom.SpeedConstant, speedParameterTo.SpeedConstant, _timeTransitionToLerp);
	}
}
