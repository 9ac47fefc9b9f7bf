// Stand-in for the NGUI widget kit (2.x names): the tweeners. They really run over their duration
// in Update, on the frame loop's unscaled time (so they also play while the game is paused), and a
// tween played once disables itself at its end, which the game's windows wait on.
using UnityEngine;

/// <summary>
/// Base of the tweeners: moves a factor from 0 to 1 (forward) or back over <see cref="duration"/>
/// seconds, and applies it through <see cref="OnUpdate"/>.
/// </summary>
public class UITweener : MonoBehaviour
{
	/// <summary>
	/// What happens at the end.
	/// </summary>
	public enum Style
	{
		Once,
	}

	private const float kMaxFrameTime = 1f;

	/// <summary>
	/// Once stops (and disables the tween) at the end.
	/// </summary>
	public Style style = Style.Once;

	/// <summary>
	/// Seconds of the tween from one end to the other.
	/// </summary>
	public float duration = 1f;

	private float _factor;
	// 1 when playing forward, -1 when playing backward.
	private float _direction = 1f;
	private float _lastRealTime;

	private float AmountPerDelta
	{
		get
		{
			float amount = duration > 0f ? 1f / duration : 1000f;
			return amount * _direction;
		}
	}

	/// <summary>
	/// Starts the frame clock afresh, so that the time spent disabled is not played.
	/// </summary>
	protected virtual void OnEnable()
	{
		_lastRealTime = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = Mathf.Clamp(now - _lastRealTime, 0f, kMaxFrameTime);
		_lastRealTime = now;

		_factor += AmountPerDelta * delta;
		if (_factor > 1f || _factor < 0f)
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			enabled = false;
		}
		else
		{
			Sample(_factor, false);
		}
	}

	/// <summary>
	/// Applies the factor.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	/// <summary>
	/// Plays the tween forward (towards 1) or backward (towards 0) from where it is, and enables it.
	/// </summary>
	public void Play(bool forward)
	{
		_direction = forward ? 1f : -1f;
		enabled = true;
		Update();
	}

	/// <summary>
	/// Puts the tween back at the start of its current direction.
	/// </summary>
	public void Reset()
	{
		_factor = _direction < 0f ? 1f : 0f;
		Sample(_factor, false);
	}

	/// <summary>
	/// Applies the eased factor to what the tween drives; the base drives nothing.
	/// </summary>
	protected virtual void OnUpdate(float factor, bool isFinished)
	{
	}

	/// <summary>
	/// Puts the tween of type T on the object (adding it when missing) and starts it forward from 0.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp._factor = 0f;
		comp._direction = 1f;
		comp.enabled = true;
		return comp;
	}
}

/// <summary>
/// Moves its object's local position from <see cref="from"/> to <see cref="to"/>.
/// </summary>
public class TweenPosition : UITweener
{
	/// <summary>
	/// Local position at the start.
	/// </summary>
	public Vector3 from;

	/// <summary>
	/// Local position at the end.
	/// </summary>
	public Vector3 to;

	/// <summary>
	/// The object's transform.
	/// </summary>
	public Transform cachedTransform
	{
		get { return transform; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>
/// Changes the colour of the object's widget (or of its renderer's material) from
/// <see cref="from"/> to <see cref="to"/>.
/// </summary>
public class TweenColor : UITweener
{
	/// <summary>
	/// Colour at the start.
	/// </summary>
	public Color from = Color.white;

	/// <summary>
	/// Colour at the end.
	/// </summary>
	public Color to = Color.white;

	private Color _color = Color.white;

	/// <summary>
	/// Colour now shown.
	/// </summary>
	public Color color
	{
		get
		{
			UIWidget widget = GetComponentInChildren<UIWidget>();
			if (widget != null)
				return widget.color;
			Renderer ren = renderer;
			if (ren != null)
				return ren.material.color;
			return _color;
		}
		set
		{
			_color = value;
			UIWidget widget = GetComponentInChildren<UIWidget>();
			if (widget != null)
			{
				widget.color = value;
				return;
			}
			Renderer ren = renderer;
			if (ren != null)
				ren.material.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Starts a colour tween from the present colour to <paramref name="color"/>; with no duration
	/// the colour is set at once and the tween stays off.
	/// </summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
