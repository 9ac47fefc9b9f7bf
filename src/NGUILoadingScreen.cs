using UnityEngine;

/// <summary>
/// Loading screen made of NGUI widgets: it fades the alpha of its widgets, and after the scene
/// change it waits for the new scene to report that its loading is complete before fading out.
/// The new scene sets the two static callbacks.
/// </summary>
public class NGUILoadingScreen : LoadingScreen
{
	public delegate bool CheckIfLoadingCompleteDelegate();
	public delegate void LoadingScreenDissapearDelegate();

	/// <summary>
	/// Asked each frame after the scene change; the fade-out waits for true.
	/// </summary>
	public static CheckIfLoadingCompleteDelegate CallbackCheckIfLoadingComplete;

	/// <summary>
	/// Raised once the fade-out has ended.
	/// </summary>
	public static LoadingScreenDissapearDelegate CallbackLoadingScreenDissapear;

	private UIWidget[] _widgets;
	private float _alpha = 1.0f;

	protected override void Awake()
	{
		base.Awake();
		_widgets = GetComponentsInChildren<UIWidget>(true);
	}

	protected override void Update()
	{
		base.Update();

		foreach (UIWidget widget in _widgets)
		{
			if (widget != null)
			{
				Color c = widget.color;
				c.a = _alpha;
				widget.color = c;
			}
		}
	}

	protected override void StartTransitionIn()
	{
		base.StartTransitionIn();
		_alpha = 0.0f;
	}

	protected override bool UpdateTransitionIn()
	{
		bool result = base.UpdateTransitionIn();
		_alpha = Mathf.Clamp01(GetTransitionInPercent());
		return result;
	}

	protected override bool CanTransitionOut()
	{
		return CallbackCheckIfLoadingComplete == null || CallbackCheckIfLoadingComplete();
	}

	protected override void StartTransitionOut()
	{
		base.StartTransitionOut();
		_alpha = 1.0f;
	}

	protected override bool UpdateTransitionOut()
	{
		bool result = base.UpdateTransitionOut();
		_alpha = 1.0f - Mathf.Clamp01(GetTransitionOutPercent());
		if (result && CallbackLoadingScreenDissapear != null)
		{
			CallbackLoadingScreenDissapear();
		}
		return result;
	}
}
