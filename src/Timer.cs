/// <summary>
/// Countdown advanced by hand with Update(dt). A timer that was never started, or was stopped,
/// is done.
/// </summary>
public class Timer
{
	private float _duration;
	private float _timeLeft;

	public Timer()
	{
	}

	/// <summary>
	/// Sets the duration; the countdown begins with Reset.
	/// </summary>
	public Timer(float duration)
	{
		_duration = duration;
	}

	public void Start(float duration)
	{
		_duration = duration;
		_timeLeft = duration;
	}

	/// <summary>
	/// Restarts the countdown with the current duration.
	/// </summary>
	public void Reset()
	{
		_timeLeft = _duration;
	}

	public void Stop()
	{
		_timeLeft = 0.0f;
	}

	public void Update(float dt)
	{
		if (_timeLeft > 0.0f)
		{
			_timeLeft -= dt;
		}
	}

	public bool IsDone()
	{
		return _timeLeft <= 0.0f;
	}

	/// <summary>
	/// 0 when just started, 1 when done.
	/// </summary>
	public float GetPercentTimeElapsed()
	{
		if (_duration <= 0.0f)
		{
			return 1.0f;
		}
		return UnityEngine.Mathf.Clamp01((_duration - _timeLeft) / _duration);
	}
}
