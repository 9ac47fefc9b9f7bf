using UnityEngine;

/// <summary>
/// One step of a mini-game tutorial: shown when the run's progress reaches TriggerProgress, it
/// pauses the game (if asked), hides the HUD's pause and runs its enter hook; the player's next
/// tap, swipe or key (or a Confirm message) resumes the game, runs the unpause hook, gives the HUD
/// back, then runs the exit hook.
/// </summary>
public abstract class GenericTutorialScreen : MonoBehaviour
{
	[SerializeField] private float _triggerProgress = 0.0f;
	[SerializeField] private bool _pauseGame = true;
	[SerializeField] private float _minShowTime = 0.5f;

	private bool _isShown;
	private bool _isDone;
	private float _shownAt;

	/// <summary>
	/// Share of the run's track (0 to 1) at which the screen opens.
	/// </summary>
	public float TriggerProgress
	{
		get { return _triggerProgress; }
	}

	public bool IsShown
	{
		get { return _isShown; }
	}

	public bool IsDone
	{
		get { return _isDone; }
	}

	public void Show()
	{
		if (_isShown || _isDone)
			return;

		gameObject.SetActive(true);
		_isShown = true;
		_shownAt = Time.realtimeSinceStartup;
		DisableHUD();
		ProcessOnEnter();
		if (_pauseGame)
			GameFlowManager.SetPause(true);
	}

	/// <summary>
	/// The player answered the screen: the game goes on and the screen closes.
	/// </summary>
	public void Confirm()
	{
		if (!_isShown || _isDone)
			return;

		if (_pauseGame)
			GameFlowManager.SetPause(false);
		ProcessOnPause();
		EnableHUD();

		_isShown = false;
		_isDone = true;
		gameObject.SetActive(false);
		ProcessOnExit();
	}

	protected virtual void Update()
	{
		if (!_isShown)
			return;

		// Real time: the game's pause stops the scaled clock.
		if (Time.realtimeSinceStartup - _shownAt >= _minShowTime && HasPlayerAnswered())
			Confirm();
	}

	private static bool HasPlayerAnswered()
	{
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0)
			|| Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow)
			|| Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow))
			return true;

		InputController input = InputController.GetInstance();
		if (input != null && input.AssignedTouches != null && input.AssignedTouches.Count > 0)
		{
			TouchInfo touch = input.AssignedTouches[0].GetTouchInfo();
			return touch.IsTapped() || touch.IsSwiped();
		}
		return false;
	}

	protected virtual void ProcessOnEnter()
	{
	}

	/// <summary>
	/// Runs when the screen's pause ends.
	/// </summary>
	protected virtual void ProcessOnPause()
	{
	}

	protected virtual void ProcessOnExit()
	{
	}

	protected virtual void DisableHUD()
	{
	}

	protected virtual void EnableHUD()
	{
	}
}
