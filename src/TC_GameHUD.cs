using UnityEngine;

/// <summary>
/// Toxicity Challenge in-play HUD. It shows what TC_HUDData holds (the countdown, the clock, the
/// urchin gauge, the track progress, the power-up), and while TC_HUDData.IsPauseEnabled it pauses
/// the game on Escape, app pause, low battery or status bar.
/// </summary>
public class TC_GameHUD : UIWindow
{
	[SerializeField] private UILabel _startTimerLabel				= null;
	[SerializeField] private UISlider _gameTimerSlider				= null;
	[SerializeField] private UILabel _urchinCountLabel				= null;
	[SerializeField] private UISlider _trackProgressionSlider		= null;
	[SerializeField] private GameObject[] _PowerUpIndicators			= null;
	[SerializeField] private UISlider _powerupTimerSlider			= null;

	private const float kTimerSlidePercentForZero	= 0.15f;

	protected void Awake()
	{
		GameObject lowBatteryHandlerObj = new GameObject();
		lowBatteryHandlerObj.name = "LowBatteryHandler";
		// A low battery pauses just as backgrounding does.
		lowBatteryHandlerObj.AddComponent<LowBatteryHandler>().mo_OnLowBatteryMethod = Pause;

		// This assignment replaces any earlier status bar handler, and OnDestroy nulls it again.
		AndroidSettingsManager.Instance.StatusBarVisibilityChanged = new AndroidSettingsManager.StatusBarVisibilityDelegate(StatusBarChanged);
	}

	void OnDestroy()
	{
		AndroidSettingsManager.Instance.StatusBarVisibilityChanged = null;
	}

	public override void UpdateHUD()
	{
		TC_HUDData data = ManagerSingleton<TC_HUDData>.Instance;

		_startTimerLabel.gameObject.SetActive(data.IsStartTimerObjectVisible);
		_startTimerLabel.text = SellariaLocalization.Instance.GetFormattedInt(data.StartGameTimer);

		// As on the Chase Archie HUD, the ratio is mapped into 0.15..1, so an empty clock still shows a sliver.
		_gameTimerSlider.gameObject.SetActive(data.IsGameTimerVisible);
		_gameTimerSlider.sliderValue = Tools.PercentToRange(data.GameTimerRatio, kTimerSlidePercentForZero, 1.0f);

		_urchinCountLabel.gameObject.SetActive(data.IsUrchinGaugeVisible);
		_urchinCountLabel.text = SellariaLocalization.Instance.GetFormattedInt(data.UrchinCount);

		_trackProgressionSlider.sliderValue = data.TrackProgressionRatio;

		// Indicators are indexed by the power-up's enum value; None shows none of them.
		for (int i = 0; i < _PowerUpIndicators.Length; i++)
		{
			_PowerUpIndicators[i].SetActive((int)data.CurrentPowerup == i);
		}
		_powerupTimerSlider.gameObject.SetActive(data.CurrentPowerup != PowerupType.None);
		_powerupTimerSlider.sliderValue = data.PercentPowerupLeft;
	}

	protected override void Update()
	{
		base.Update();

		// These pauses were requested while pausing was impossible (after the level was picked).
		// They are applied once pausing is possible, then cleared so each fires only once.
		if (LowBatteryHandler.TriggeredOutsideGameplay && CanPause)
		{
			Pause();
			LowBatteryHandler.TriggeredOutsideGameplay = false;
		}

		if (AndroidSettingsManager.Instance.StatusBarTriggeredOutsideGameplay && CanPause)
		{
			Pause();
			AndroidSettingsManager.Instance.StatusBarTriggeredOutsideGameplay = false;
		}

		// No pause while a web page is showing.
		if ((Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1)) && !WebManager.Instance.IsActive())
		{
			Pause();
		}
	}

	/// <summary>
	/// Not while already paused, nor while the game has pausing off (a tutorial screen, the second
	/// chance popup, the end of the run).
	/// </summary>
	private bool CanPause
	{
		get { return !GameFlowManager.IsPaused() && ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled; }
	}

	/// <summary>
	/// Stops the run behind the pause menu, if pausing is possible.
	/// </summary>
	public void Pause()
	{
		if (!CanPause)
		{
			return;
		}
		Input.ResetInputAxes();

		GameUIManager.Instance.Pause();
	}

	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			Pause();
		}
	}

	public void StatusBarChanged(bool visibility)
	{
		// Pauses only when the status bar appears, not when it hides.
		if (visibility)
		{
			Pause();
		}
	}
}
