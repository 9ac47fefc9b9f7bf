using UnityEngine;

/// <summary>
/// Gameplay countdown of a maximum time, advanced with UpdateTimer(dt). A new timer starts full.
/// </summary>
public class GameTimer
{
	private float _maxTime;
	private float _timeLeft;

	public GameTimer(float maxTime)
	{
		_maxTime = maxTime;
		_timeLeft = maxTime;
	}

	/// <summary>
	/// Advances the countdown; true once the time has run out.
	/// </summary>
	public bool UpdateTimer(float dt)
	{
		if (_timeLeft > 0.0f)
		{
			_timeLeft = Mathf.Max(0.0f, _timeLeft - dt);
		}
		return IsFinished();
	}

	public bool IsFinished()
	{
		return _timeLeft <= 0.0f;
	}

	public void Restart()
	{
		Restart(-1.0f);
	}

	/// <summary>
	/// Starts again from maxTime; -1 keeps the current maximum.
	/// </summary>
	public void Restart(float maxTime)
	{
		if (maxTime >= 0.0f)
		{
			_maxTime = maxTime;
		}
		_timeLeft = _maxTime;
	}

	public void AddTime(float time)
	{
		_timeLeft += time;
	}

	public void RemoveTime(float time)
	{
		_timeLeft = Mathf.Max(0.0f, _timeLeft - time);
	}

	public float GetTimeLeft()
	{
		return _timeLeft;
	}

	public float GetMaxTime()
	{
		return _maxTime;
	}

	/// <summary>
	/// Share of the maximum time that has elapsed: 0 when full, 1 when run out.
	/// </summary>
	public float GetCurrentRatio()
	{
		if (_maxTime <= 0.0f)
		{
			return 1.0f;
		}
		return Mathf.Clamp01(1.0f - _timeLeft / _maxTime);
	}

	public float GetRatioLeft()
	{
		return 1.0f - GetCurrentRatio();
	}

	public float GetPercentTimeLeft()
	{
		return GetRatioLeft();
	}
}
