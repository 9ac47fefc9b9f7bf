/// <summary>
/// What the Chase Archie run shows on its HUD: the game and the hero write it, CA_GameHUD (which
/// registers here) reads it in UpdateHUD every frame while it is open.
/// </summary>
public class CA_HUDData : ManagerSingleton<CA_HUDData>
{
	private CA_GameHUD _hud;

	public bool IsPauseEnabled;
	public bool IsGameTimerVisible;
	public bool ClockStarted;
	public float GameTimerRatio = 1.0f;

	public bool IsRidingTime;
	public bool IsRideTimerActive;
	public float RideTimerRatio = 1.0f;
	public float RideIndicatorFactor;
	public bool IsLeanLeftActivated;
	public bool IsLeanRightActivated;

	public bool IsTapActivated;
	public bool IsGoodJobActivated;
	public bool IsPounceActivated;

	public PowerupType CurrentPowerup = PowerupType.None;
	public float PercentPowerupLeft;
	public bool IsPowerupPaused;

	public void Register(CA_GameHUD hud)
	{
		_hud = hud;
	}
}
