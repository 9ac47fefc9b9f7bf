/// <summary>
/// Easing equations: t is the elapsed time, b the start value, c the change and d the duration.
/// </summary>
public static class Equations
{
	/// <summary>
	/// Quadratic ease out: fast at first, slowing down to reach b + c at t = d.
	/// </summary>
	public static float EaseOutQuad( float t, float b, float c, float d )
	{
		t /= d;
		return -c * t * ( t - 2f ) + b;
	}
}
