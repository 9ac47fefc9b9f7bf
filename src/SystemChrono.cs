using UnityEngine;

/// <summary>
/// Stopwatch on Time.realtimeSinceStartup, so it keeps counting while the game is paused (the
/// loading screens time their fades with it).
/// </summary>
public class SystemChrono
{
	private float _startTime;

	public void Start()
	{
		_startTime = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Restarts the timing from now.
	/// </summary>
	public void Reset()
	{
		_startTime = Time.realtimeSinceStartup;
	}

	public float GetTime()
	{
		return Time.realtimeSinceStartup - _startTime;
	}
}
