using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's windows (menus, popups, HUDs) over NGUI. Open shows the GameObject and plays
/// the window's own tweeners forward; Close plays them back and hides the GameObject when they end.
/// A window that starts active and was not opened by code opens itself in Start, so a menu's Open
/// runs when it shows; a window that must wait for UIManager.ShowWindow starts inactive.
/// </summary>
public class UIWindow : MonoBehaviour
{
	private enum WindowState
	{
		Closed,
		Opening,
		Opened,
		Closing
	}

	private WindowState _state = WindowState.Closed;
	private UITweener[] _transitionTweens;

	/// <summary>
	/// True while the open or close transition plays.
	/// </summary>
	public bool IsInTransition
	{
		get
		{
			UpdateState();
			return _state == WindowState.Opening || _state == WindowState.Closing;
		}
	}

	public bool IsClosed
	{
		get
		{
			UpdateState();
			return _state == WindowState.Closed;
		}
	}

	public bool IsClosedOrClosing
	{
		get
		{
			UpdateState();
			return _state == WindowState.Closed || _state == WindowState.Closing;
		}
	}

	protected virtual void Start()
	{
		if (_state == WindowState.Closed)
		{
			Open();
		}
	}

	protected virtual void Update()
	{
		UpdateState();
		if (_state != WindowState.Closed)
		{
			UpdateHUD();
		}
	}

	/// <summary>
	/// Called every frame while the window is open; HUD windows redraw their values here.
	/// </summary>
	public virtual void UpdateHUD()
	{
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
		_state = WindowState.Opening;
		PlayTransition(true);
		UpdateState();
	}

	public virtual void Close()
	{
		if (_state == WindowState.Closed)
		{
			gameObject.SetActive(false);
			return;
		}
		_state = WindowState.Closing;
		PlayTransition(false);
		UpdateState();
	}

	/// <summary>
	/// The transition is over once none of the window's own play-once tweeners is still running.
	/// </summary>
	public virtual bool IsTransitionFinished()
	{
		foreach (UITweener tween in GetTransitionTweens())
		{
			if (tween.enabled)
			{
				return false;
			}
		}
		return true;
	}

	private void PlayTransition(bool forward)
	{
		foreach (UITweener tween in GetTransitionTweens())
		{
			tween.Play(forward);
		}
	}

	private UITweener[] GetTransitionTweens()
	{
		if (_transitionTweens == null)
		{
			List<UITweener> tweens = new List<UITweener>();
			foreach (UITweener tween in GetComponents<UITweener>())
			{
				if (tween.style == UITweener.Style.Once)
				{
					tweens.Add(tween);
				}
			}
			_transitionTweens = tweens.ToArray();
		}
		return _transitionTweens;
	}

	private void UpdateState()
	{
		if (_state == WindowState.Opening && IsTransitionFinished())
		{
			_state = WindowState.Opened;
		}
		else if (_state == WindowState.Closing && IsTransitionFinished())
		{
			_state = WindowState.Closed;
			gameObject.SetActive(false);
		}
	}
}
