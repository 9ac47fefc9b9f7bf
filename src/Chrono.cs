/// <summary>
/// Stopwatch advanced by hand with Update(dt); it counts only while started.
/// </summary>
public class Chrono
{
	private float _time;
	private bool _running;

	public void Start()
	{
		_running = true;
	}

	public void Stop()
	{
		_running = false;
	}

	/// <summary>
	/// Sets the time back to zero; a running chrono keeps running.
	/// </summary>
	public void Reset()
	{
		_time = 0.0f;
	}

	public void Update(float dt)
	{
		if (_running)
		{
			_time += dt;
		}
	}

	public float GetTime()
	{
		return _time;
	}
}
