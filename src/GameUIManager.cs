using UnityEngine;

/// <summary>
/// The UIManager of a game scene (on the root of the mini-game's UI prefab): it also pauses the run
/// behind the pause menu. It takes the UIManager singleton over from a plain UIManager, so
/// ManagerSingleton&lt;UIManager&gt;.Instance and GameUIManager.Instance are the same object.
/// </summary>
public class GameUIManager : UIManager
{
	private const string kPauseMenuName = "PauseMenu";

	public static new GameUIManager Instance
	{
		get
		{
			if (!IsValid() || !(_instance is GameUIManager))
			{
				new GameObject("GameUIManagerSingleton").AddComponent<GameUIManager>();
			}
			return _instance as GameUIManager;
		}
	}

	protected override void Awake()
	{
		if (IsValid() && !(_instance is GameUIManager))
		{
			_instance = null;
		}
		base.Awake();
	}

	/// <summary>
	/// Stops the run and shows the pause menu.
	/// </summary>
	public void Pause()
	{
		GameFlowManager.SetPause(true);
		ShowWindow(kPauseMenuName);
	}
}
