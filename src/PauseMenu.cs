/// <summary>
/// The mini-games' pause window ("PauseMenu" under the game UI's GameUIManager), shown by
/// GameUIManager.Pause: Resume closes it and lets the run go on; Restart and Home leave the run.
/// (Escape is left to the HUD, which pauses with it.)
/// </summary>
public class PauseMenu : UIWindow
{
	/// <summary>
	/// NGUI button handler: back to the run.
	/// </summary>
	public void Resume()
	{
		GameFlowManager.SetPause(false);
		Close();
	}

	/// <summary>
	/// NGUI button handler: the same level again.
	/// </summary>
	public void Restart()
	{
		GameFlowManager.SetPause(false);
		Close();
		ManagerSingleton<GameManager>.Instance.RestartLevel();
	}

	/// <summary>
	/// NGUI button handler: back to the main menu.
	/// </summary>
	public void Home()
	{
		GameFlowManager.SetPause(false);
		Close();
		ManagerSingleton<GameManager>.Instance.ReturnToMenu(true);
	}
}
