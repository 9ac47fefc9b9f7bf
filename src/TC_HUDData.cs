/// <summary>
/// What the Toxicity Challenge run shows on its HUD (the countdown, the clock, the urchin gauge,
/// the track progress, the power-up): the game and the hero write it, the HUD reads it.
/// </summary>
public class TC_HUDData : ManagerSingleton<TC_HUDData>
{
	public bool IsPauseEnabled;
	public bool IsStartTimerObjectVisible;
	public int StartGameTimer;
	public bool IsGameTimerVisible;
	public bool ClockStarted;
	public float GameTimerRatio = 1.0f;
	public bool IsUrchinGaugeVisible;
	public int UrchinCount;
	public float TrackProgressionRatio;
	public PowerupType CurrentPowerup = PowerupType.None;
	public float PercentPowerupLeft;
}
