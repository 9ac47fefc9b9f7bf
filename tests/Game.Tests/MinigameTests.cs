/*
 * Drives whole runs of the two mini-games through the Run base class's scripted input, and reads
 * game state back through static shortcuts to the game's singletons. Jobs H1 to H5 go from the
 * level select or a direct scene start through play, pause, tutorial, second chance and tally.
 * Some of them reload the save with NewProcess to check what persisted. The rule tests below them
 * each isolate one mechanic: pounce reach, obstacles, the magnet, star thresholds, collectable
 * picks, level-up and ad pacing. StartLevel must come before any read of Hero, Racer or TC, and
 * WaitFor advances game time in 0.2 s steps, failing the test if its condition never holds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using P31.ThePit;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs H1-H5: a run of Chase Archie and of Toxicity Challenge, pausing, the Toxicity tutorial and second chance,
/// the tally screen; then the rules they rest on.
/// </summary>
public class MinigameTests : Run
{
	/// <summary>
	/// Indices into the per-mini-game arrays, such as MiniGamesUnlockDifficultyLevel and
	/// RunsBestData, taken from the enum values.
	/// </summary>
	const int kCA = (int)GameManager.Minigame.ChaseArchie;
	const int kTC = (int)GameManager.Minigame.ToxicityChallenge;

	/// <summary>
	/// These are getters, not cached fields: every access looks the instance up again, so after a
	/// scene load or NewProcess they return the current objects. Racer runs a FindObjectOfType
	/// search and a cast on each call.
	/// </summary>
	static GameData.PlayerData Player { get { return GameData.Instance.CurrentPlayerData; } }
	static GameData.RunData RunData { get { return GameData.Instance.CurrentRunData; } }
	static ChaseArchieMCControl Hero { get { return ChaseArchieGameManager.Instance.GetMainCharacterControl(); } }
	static ToxicityChallengeMCControl Racer { get { return (ToxicityChallengeMCControl)Object.FindObjectOfType(typeof(ToxicityChallengeMCControl)); } }
	static ToxicityChallengeGameManager TC { get { return ToxicityChallengeGameManager.Instance; } }

	/// <summary>
	/// A level started as GameManager.StartGame leaves it (the level select's own path is H1's and H3's), past
	/// the countdown unless told otherwise.
	/// </summary>
	void StartLevel(GameManager.Minigame game, int difficulty, float wait = 8f)
	{
		// Both statics are set before Start, so they are in place when the gameplay scene loads.
		// Any game other than ChaseArchie loads the Toxicity scene.
		GameManager.CurrentMinigame = game;
		GameManager.SelectedDifficulty = difficulty;
		Start(game == GameManager.Minigame.ChaseArchie ? "ChaseArchie_GameplaySetup" : "ToxicityChallenge_GameplaySetup");
		// Callers pass 0, 4 or 5 to inspect a level right after loading or during its countdown.
		Do("wait " + wait);
	}

	/// <summary>
	/// Game time runs until the condition holds (at most limit seconds).
	/// </summary>
	static void WaitFor(System.Func<bool> condition, float limit = 60f)
	{
		// The condition is tested before every step, so with the default limit there are at most
		// about 300 waits of 0.2 s. The assert evaluates it once more, so it must still hold after
		// the loop, not merely have held once.
		for (float t = 0f; t < limit && !condition(); t += 0.2f)
			Do("wait 0.2");
		Assert.True(condition());
	}

	static bool Shown(string name)
	{
		// GameObject.Find only returns active objects, so "shown" means an active object with
		// exactly that name exists.
		return GameObject.Find(name) != null;
	}

	/// <summary>
	/// Taps Archie until the hero rides him, then keeps the balance with taps on the side opposite the lean.
	/// </summary>
	static void CatchAndRideArchie()
	{
		// Capped at 600 passes and stops early once the game ends. A lean of -0.5 presses
		// RightArrow and a lean of 0.5 presses LeftArrow. A lean of 0.1 is within the 0.2 dead
		// zone, so that pass only waits.
		for (int i = 0; i < 600 && !ChaseArchieGameManager.Instance.IsGameEnd; i++)
		{
			if (!Hero.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Riding))
				Do("key Return\nwait 0.2");
			else if (Mathf.Abs(Hero.RideLean) > 0.2f)
				Do(Hero.RideLean < 0f ? "key RightArrow" : "key LeftArrow");
			else
				Do("wait 0.2");
		}
	}

	// ---- the jobs ----

	[Fact]
	public void H1_ChaseFromLevelSelectStrafesJumpsSlidesRidesArchieAndWins()
	{
		Start("GameSelection");
		// A mini-game that StartGame does not load leaves the next start free.
		GameManager.CurrentMinigame = GameManager.Minigame.HideAndSneek;
		GameManager.StartGame();
		// Set after StartGame, so the menu keys below must land on difficulty 1, which the
		// SelectedDifficulty assert checks. After the win, the same entry is expected to read 2.
		Player.MiniGamesUnlockDifficultyLevel[kCA] = 1;
		Do("key Return\nwait 3\nkey Return\nwait 10");
		Assert.Equal("ChaseArchie_GameplaySetup", Application.loadedLevelName);
		Assert.Equal(1, GameManager.SelectedDifficulty);
		Assert.IsType<ChaseArchieMCState_Run>(Hero.GetCurrentState());
		// A leftward swipe from x 600 to 200 moves the hero one lane left, to an x between -2 and
		// -1. RightArrow then brings it back to the centre, near 0.
		Do("swipe 600 360 200 360\nwait 0.5");
		Assert.InRange(Hero.ControlledObject.GetPosition().x, -2f, -1f);
		Do("key RightArrow\nwait 0.5");
		Assert.InRange(Hero.ControlledObject.GetPosition().x, -0.1f, 0.1f);
		// Checked with no wait, so the jump state must be entered on the key's own frame.
		Do("key UpArrow");
		Assert.IsType<ChaseArchieMCState_Jump>(Hero.GetCurrentState());
		Do("wait 1\nkey DownArrow");
		Assert.True(Hero.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Sliding));
		// The HUD label must show exactly the run's coin count, quoted as the Show dump writes it.
		WaitFor(() => RunData.Coins > 0, 5f);
		Assert.Contains("_coinsLabel [label \"" + RunData.Coins + "\"]", Show());
		// In reach, a tap away from Archie does not pounce; running on, the hero runs into him and rides him.
		WaitFor(() => Hero.CanPounce(), 20f);
		Do("touch 1000 600\nwait 0.1");
		Assert.IsType<ChaseArchieMCState_Run>(Hero.GetCurrentState());
		WaitFor(() => Hero.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Riding), 3f);

		CatchAndRideArchie();
		WaitFor(() => Shown("TallyScreen"), 10f);
		Assert.True(RunData.Win);
		// The total is the four parts summed as floats and then truncated to int. A win at
		// difficulty 1 adds a difficulty bonus of 5000.
		Assert.Equal(RunData.TotalScore, (int)(RunData.DistanceScore + RunData.CoinScore + RunData.DifficultyBonus + RunData.TimeBonus));
		Assert.Equal(5000, RunData.DifficultyBonus);
		// Kept before the popup and the reload, to compare with the best score read from the save
		// afterwards.
		int total = RunData.TotalScore;
		// The level reached unlocks the first boost for free: once that popup is answered, the tally saves.
		WaitFor(() => Shown("PopupMenuBuySingleton"), 30f);
		Do("send PopupMenuBuySingleton ClickOnOk\nwait 1");
		// NewProcess followed by Start("About") reads the save back. The asserts below therefore
		// see persisted values: the best total for level 1, and an unlock level raised from 1 to
		// 2.
		NewProcess();
		Start("About");
		Assert.Equal(total, Player.RunsBestData[kCA].LevelData[1].TotalScore);
		Assert.Equal(2, Player.MiniGamesUnlockDifficultyLevel[kCA]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void H2_EscapeAppPauseAndLowBatteryPauseTheChaseUntilResumed()
	{
		StartLevel(GameManager.Minigame.ChaseArchie, 1);
		// Each pause source goes through the same checks. The pause string is the assert message,
		// so a failure names its source.
		foreach (string pause in new[] { "key Escape", "send HUD OnApplicationPause true", "send LowBatteryHandler OnLowBattery" })
		{
			Do(pause);
			Assert.True(GameFlowManager.IsPaused(), pause);
			Assert.True(Shown("PauseMenu"));
			// z is the hero's forward position. An unchanged z after a second of waiting means
			// movement is frozen, and z must grow again after Resume.
			float z = Hero.ControlledObject.GetPosition().z;
			Do("wait 1");
			Assert.Equal(z, Hero.ControlledObject.GetPosition().z);
			Do("send PauseMenu Resume\nwait 0.5");
			Assert.False(GameFlowManager.IsPaused());
			Assert.True(Hero.ControlledObject.GetPosition().z > z);
		}
		// The same tilt leans further at a higher saved sensitivity.
		Do("tilt 0.1 0 0");
		// The tilt is applied once, and the force is read twice with no wait in between, so only
		// the sensitivity (0.2, then 0.9) differs between the two reads.
		GameSettings settings = ManagerSingleton<SettingsManager>.Instance.GameSettings;
		settings.AccelerometerSensitivity = 0.2f;
		float low = InputController.GetInstance().GetAccelerometerForceX();
		settings.AccelerometerSensitivity = 0.9f;
		Assert.True(InputController.GetInstance().GetAccelerometerForceX() > low);
	}

	[Fact]
	public void H3_ToxicityFromLevelSelectChangesLanesWinsAtTheEndBlockAndRestarts()
	{
		// File.Copy throws if the target already exists, so the data folder must not hold this
		// bundle when the test starts.
		Directory.CreateDirectory(DataFolder);
		File.Copy(Path.Combine(EngineHost.ResourcesRoot, "..", "Amps", "Toxicity.unity3d"), Path.Combine(DataFolder, "Toxicity.unity3d"));
		Start("GameSelection");
		Player.MiniGamesUnlockDifficultyLevel[kTC] = 1;
		// RightArrow moves the selection to the second mini-game before the two Return presses.
		Do("key RightArrow\nwait 1\nkey Return\nwait 3\nkey Return\nwait 10");
		Assert.Equal("ToxicityChallenge_GameplaySetup", Application.loadedLevelName);
		Assert.Equal(1, GameManager.SelectedDifficulty);
		WaitFor(() => TC_HUDData.Instance.ClockStarted, 5f);
		// The spawnable of the pattern library came from the CDN with its dependency.
		Assert.True(AssetsSceneManager.Instance.AssetsDatas.ContainsKey("TC_Collectable_Magnet"));
		Assert.True(File.Exists(Path.Combine(DataFolder, "BundleCache", "DEP_TC_TEX_Magnet.unity3d")));
		// The whole HUD line of the timer slider is captured as text. After the magnet is caught,
		// that exact line must be gone from the dump, so the timer display has changed.
		string clock = Show().Split('\n').First(l => l.Contains("_gameTimerSlider"));
		Do("swipe 600 360 200 360\nwait 0.5");
		// Swiping left puts the racer in lane 1, and RightArrow moves it to lane 2.
		Assert.Equal(ToxicityChallengeMCController.eLanes.ke_Lane1, Racer.pe_CurrentLane);
		Do("key RightArrow\nwait 0.5");
		Assert.Equal(ToxicityChallengeMCController.eLanes.ke_Lane2, Racer.pe_CurrentLane);
		// After 0.2 s of the jump, the racer must be above a height of 0.5.
		Do("key UpArrow\nwait 0.2");
		Assert.True(Racer.ControlledObject.GetPosition().y > 0.5f);
		// The collector, the HUD and the PowerUp_Magnet object must all agree that the magnet is
		// running.
		WaitFor(() => Racer.ControlledObject.CachedCollector.ActivePowerupType == PowerupType.Magnet, 10f);
		Assert.Equal(PowerupType.Magnet, TC_HUDData.Instance.CurrentPowerup);
		Assert.True(Shown("PowerUp_Magnet"));
		Assert.DoesNotContain(clock, Show());
		Do("key Escape");
		// Pausing is checked the same way as in H2: z must stay the same over a second.
		float z = Racer.ControlledObject.GetPosition().z;
		Do("wait 1");
		Assert.Equal(z, Racer.ControlledObject.GetPosition().z);
		Assert.True(Shown("PauseMenu"));
		Do("send PauseMenu Resume");

		// Uses WaitFor's default limit of 60 s for the level to reach its end block.
		WaitFor(() => Shown("TallyScreen"));
		Assert.True(Racer.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.Win));
		Assert.True(RunData.Coins > 0);
		// The saved best for level 1 must equal this run's total, and the unlock must have moved
		// from 1 to 2.
		Assert.Equal(RunData.TotalScore, Player.RunsBestData[kTC].LevelData[1].TotalScore);
		Assert.Equal(2, Player.MiniGamesUnlockDifficultyLevel[kTC]);

		// The 15 s wait lets the tally finish before Restart is sent.
		Do("wait 15\nsend TallyScreen Restart");
		// The restarted run starts again in the first zone.
		WaitFor(() => !Shown("TallyScreen"), 10f);
		Assert.Equal(1, ManagerSingleton<TrackGenerator>.Instance.WantedEnvironment);
		// Twelve seconds into the restarted run: the difficulty is kept, the win flag is cleared
		// and the racer is moving.
		Do("wait 12");
		Assert.Equal(1, GameManager.SelectedDifficulty);
		Assert.False(Shown("TallyScreen"));
		Assert.False(Racer.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.Win));
		Assert.True(Racer.ControlledObject.RunSpeed > 0f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void H4_ToxicityTutorialRunsItsScreensAndASecondChanceAddsTimeAndHalvesTheTimeBonus()
	{
		// Difficulty 0 with a 4 s wait, so the tutorial's first screen can be awaited while the
		// game is paused.
		StartLevel(GameManager.Minigame.ToxicityChallenge, 0, 4f);
		WaitFor(() => Shown("Tutorial_Swipe"));
		Assert.True(GameFlowManager.IsPaused());
		Do("send Tutorial_Swipe Confirm\nwait 0.5");
		Assert.Equal(ToxicityChallengeMCController.eLanes.ke_Lane1, Racer.pe_CurrentLane);
		// Each screen is awaited with the default 60 s limit, then confirmed.
		foreach (string screen in new[] { "Tutorial_Jump", "Tutorial_Timer", "Tutorial_End" })
		{
			WaitFor(() => Shown(screen));
			Do("send " + screen + " Confirm");
		}
		// After the tutorial at difficulty 0, the run continues at difficulty 1, while the unlock
		// entry stays at 1.
		Do("wait 12");
		Assert.Equal(1, GameManager.SelectedDifficulty);
		Assert.Equal(1, Player.MiniGamesUnlockDifficultyLevel[kTC]);

		// One second chance is granted, so the popup appears and accepting it spends that chance,
		// leaving 0.
		Player.SecondChanceCount = 1;
		WaitFor(() => TC_HUDData.Instance.TrackProgressionRatio > 0.8f);
		// Removing 100 s empties the clock once the racer is past 80% of the track.
		TC.RemoveTime(100f);
		Do("wait 0.2");
		Assert.True(Shown("PopupSaveMeSingleton"));
		Do("send PopupSaveMeSingleton OnSaveMeClicked\nwait 0.5");
		Assert.Equal(0, Player.SecondChanceCount);
		Assert.False(GameFlowManager.IsPaused());
		// The clock was out: a quarter of the level's time (44.31 s) comes back.
		Assert.InRange(TC_HUDData.Instance.GameTimerRatio * 44.31f, 10f, 11.1f);
		WaitFor(() => Racer.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.Win));
		float timeLeft = TC_HUDData.Instance.GameTimerRatio * 44.31f;
		// The urchin-free bonus of level 1 (20000 + 1000) and the time left, halved by the second chance.
		Assert.InRange(RunData.TimeBonus, (int)((2000f * timeLeft + 21000) * 0.5f) - 2, (int)((2000f * timeLeft + 21000) * 0.5f) + 2);
	}

	[Fact]
	public void H5_TallyCountsUpLevelsUpMovesOnAfterEscapeAndOpensTheStore()
	{
		// Difficulty 1 with a 40 s wait and no input: the run reaches the tally on its own.
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1, 40f);
		WaitFor(() => Shown("TallyScreen"));
		Do("wait 1");
		// The home button is still hidden a second into the tally. It appears only once the free
		// boost's popup is answered.
		Assert.False(Shown("Button_Home"));
		WaitFor(() => Shown("PopupMenuBuySingleton"), 30f);
		string screen = Show();
		// The labels use the N0 format, so the total is shown with the current culture's group
		// separators and no decimals.
		Assert.Contains("_totalScoreLabel [label \"" + RunData.TotalScore.ToString("N0") + "\"]", screen);
		Assert.Contains("_highScoreLabel [label \"" + RunData.TotalScore.ToString("N0") + "\"]", screen);
		// The star count must agree with the manager's own thresholds for this total.
		Assert.Equal(TC.GetStarCountForScore(RunData.TotalScore), RunData.StarCount);
		Assert.Contains("[label \"You reached level 2!\"]", screen);
		Assert.Contains("Content [label \"Magnet I unlocked!\"]", screen);
		// Escape answers the free boost's popup with no: the tally moves on all the same.
		Do("key Escape\nwait 2");
		Assert.False(Shown("PopupMenuBuySingleton"));
		Assert.True(Shown("Button_Home"));
		// The unlocked boost is recorded in NewUnlockedBoostLevel even though the popup was
		// declined.
		Assert.Contains("0_0", Player.NewUnlockedBoostLevel);
		int total = RunData.TotalScore;
		Do("send TallyScreen Store\nwait 5");
		Assert.Equal("Store", Application.loadedLevelName);

		NewProcess();
		Start("About");
		// After the reload, the character level gained in this run is still 1, and the best total
		// is kept.
		Assert.Equal(1, GameData.Instance.GetCurrentCharacterLevelProgression().Level);
		Assert.Equal(total, Player.RunsBestData[kTC].LevelData[1].TotalScore);
	}

	// ---- the rules ----

	[Fact]
	public void PounceNeedsARunningChaseArchieInReachAndAHeroOnHisFeet()
	{
		// With a 5 s wait the countdown is still running, so IsRunning is false and no pounce is
		// allowed. Three seconds later the hero is still out of reach. Once within 3.5 units of
		// Archie, the pounce opens.
		StartLevel(GameManager.Minigame.ChaseArchie, 1, 5f);
		Assert.False(ChaseArchieGameManager.Instance.IsRunning);
		Assert.False(Hero.CanPounce());
		Do("wait 3");
		Assert.False(Hero.CanPounce());
		WaitFor(() => Vector3.Distance(Hero.ControlledObject.GetPosition(), Hero.po_Archie.GetPosition()) < 3.5f, 30f);
		Assert.True(Hero.CanPounce());
		// Setting the stun flag directly is enough to close the pounce again.
		Hero.StatusFlags.SetFlag(ChaseArchieMCControl.eStatusFlags.ke_Stunned);
		Assert.False(Hero.CanPounce());
	}

	[Fact]
	public void ReachAndLeadCountWithArchieAheadAlongTheTrackAndATapOnHimPounces()
	{
		StartLevel(GameManager.Minigame.ChaseArchie, 1);
		Archie archie = Hero.po_Archie;
		float speed = ChaseArchieGameManager.Instance.CurrentLevelData.ArchieRunSpeed;
		// The hero put this far ahead of Archie along the track (behind him when negative).
		System.Action<float> place = ahead => Hero.ControlledObject.SetPosition(archie.GetPosition() + archie.transform.forward * ahead);
		// At 1.2 units in front, the hero is close but ahead of Archie, and no pounce is allowed.
		place(1.2f);
		Assert.False(Hero.CanPounce());
		// With the hero 35 units ahead, Archie runs at the level's speed. With the hero 35 units
		// behind, Archie's speed is scaled by SlowDownPercent. Both are compared to 3 decimals.
		place(35f);
		Do("wait 0.1");
		Assert.Equal(speed, archie.RunSpeed, 3);
		place(-35f);
		Do("wait 0.1");
		Assert.Equal(speed * Archie_Data.Instance.SlowDownPercent, archie.RunSpeed, 3);
		WaitFor(() => Hero.CanPounce(), 20f);
		// The point 0.75 units above Archie's origin is projected through the tap zone's camera,
		// and the touch lands there.
		Vector3 onArchie = archie.po_TapZone.GetCamera().WorldToScreenPoint(archie.GetPosition() + Vector3.up * 0.75f);
		Do("touch " + (int)onArchie.x + " " + (int)onArchie.y + "\nwait 0.1");
		Assert.IsType<ChaseArchieMCState_Pounce>(Hero.GetCurrentState());
	}

	[Fact]
	public void AnObstacleStunsAndStopsTheHeroUnlessInvulnerable()
	{
		StartLevel(GameManager.Minigame.ChaseArchie, 1);
		// LeftArrow moves the hero into the lane of the first obstacle.
		Do("key LeftArrow");
		// The first obstacle stands in the left lane at 70.
		WaitFor(() => Hero.GetCurrentState() is ChaseArchieMCState_HitObstacle, 10f);
		Assert.True(Hero.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Stunned));
		Do("wait 1");
		// A second after the hit, the hero has stopped and is still in the left lane, at an x
		// between -1.6 and -1.4.
		Assert.Equal(0f, Hero.ControlledObject.RunSpeed);
		Assert.InRange(Hero.ControlledObject.GetPosition().x, -1.6f, -1.4f);
		WaitFor(() => Hero.GetCurrentState() is ChaseArchieMCState_Run, 3f);
		// With invulnerability collected, the hero must cover 45 more units without being stunned.
		Hero.ControlledObject.CachedCollector.CollectPowerup(CollectableType.Invulnerability);
		float z = Hero.ControlledObject.GetPosition().z;
		WaitFor(() => Hero.ControlledObject.GetPosition().z > z + 45f, 10f);
		Assert.False(Hero.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Stunned));
	}

	[Fact]
	public void TheClockRunningOutOffArchieFailsWithNoBonusStarOrUnlock()
	{
		StartLevel(GameManager.Minigame.ChaseArchie, 1);
		Player.MiniGamesUnlockDifficultyLevel[kCA] = 1;
		// Subtracting 100 s empties the clock at once, so the fail flag is set within 0.2 s.
		ChaseArchieGameManager.Instance.AddTime(-100f);
		Do("wait 0.2");
		Assert.True(Hero.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Fail));
		WaitFor(() => Shown("TallyScreen"), 10f);
		Assert.False(RunData.Win);
		Assert.Equal(0, RunData.StarCount);
		// Both bonuses are 0, so the total is only distance plus coins, truncated, and the unlock
		// stays at 1.
		Assert.Equal(0, RunData.TimeBonus + RunData.DifficultyBonus);
		Assert.Equal((int)(RunData.DistanceScore + RunData.CoinScore), RunData.TotalScore);
		Assert.Equal(1, Player.MiniGamesUnlockDifficultyLevel[kCA]);
	}

	[Fact]
	public void TheMagnetPullsInTheCoinsOfTheNextLane()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1);
		WaitFor(() => TC_HUDData.Instance.ClockStarted, 5f);
		// The coins stand in the middle lane, 2 units from the right one.
		Do("key RightArrow");
		// The magnet is handed straight to the collector. From the right lane, coins must then be
		// counted within 10 s.
		Racer.ControlledObject.CachedCollector.CollectPowerup(CollectableType.Magnet);
		WaitFor(() => RunData.Coins > 0, 10f);
	}

	[Fact]
	public void StarsFollowTheLevelsStarScores()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 2, 0f);
		// At difficulty 2, 42000 and 68000 are the first scores that earn one and two stars, and
		// 94000 earns three.
		Assert.Equal(new[] { 0, 1, 1, 2, 3 }, new[] { 41999, 42000, 67999, 68000, 94000 }.Select(s => TC.GetStarCountForScore(s)));
	}

	[Fact]
	public void LanesStopAtTheEdgesAndAThirdUrchinOffersTheSecondChance()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1);
		// Two LeftArrows from the centre stop at lane 1. Three RightArrows stop at lane 3. Two
		// more LeftArrows return to lane 1, where the urchins stand.
		Do("key LeftArrow\nwait 0.5\nkey LeftArrow\nwait 0.5");
		Assert.Equal(ToxicityChallengeMCController.eLanes.ke_Lane1, Racer.pe_CurrentLane);
		Do("key RightArrow\nwait 0.5\nkey RightArrow\nwait 0.5\nkey RightArrow\nwait 0.5");
		Assert.Equal(ToxicityChallengeMCController.eLanes.ke_Lane3, Racer.pe_CurrentLane);
		Do("key LeftArrow\nwait 0.5\nkey LeftArrow\nwait 0.5");
		// The urchins stand in the left lane: the third one fails the run unless a second chance is taken.
		WaitFor(() => Shown("PopupSaveMeSingleton"), 30f);
		Assert.Equal(3, Racer.TotalNumUrchins);
		Assert.True(Racer.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin));
	}

	[Fact]
	public void CollectablePickGivesTheFirstScareCardThenOnlyUnlockedBoostsAfterTheSharedCooldown()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1);
		// The right lane holds no magnet: no boost runs.
		WaitFor(() => TC_HUDData.Instance.ClockStarted, 5f);
		Do("key RightArrow");
		// The spawner offers only the magnet and invulnerability, yet the first successful pick is
		// a scare card.
		List<CollectableType> spawner = new List<CollectableType> { CollectableType.Magnet, CollectableType.Invulnerability };
		// Sets the magnet's unlock level to 0, so the magnet counts as unlocked for the second
		// pick.
		Player.BoostUnlockLevel[(int)CollectableType.Magnet] = 0;
		CollectableType picked = CollectableType.Count;
		// Nothing comes before the cooldown that the run starts with.
		Assert.False(TC.RequestMultiCollectableSpawnerSpawn(spawner, ref picked));
		// 15.5 s clears the cooldown. The pick right after a success fails again, so each success
		// restarts the shared cooldown.
		Do("wait 15.5");
		Assert.True(TC.RequestMultiCollectableSpawnerSpawn(spawner, ref picked));
		Assert.Equal(CollectableType.ScareCard, picked);
		Assert.False(TC.RequestMultiCollectableSpawnerSpawn(spawner, ref picked));
		Do("wait 15.5");
		Assert.True(TC.RequestMultiCollectableSpawnerSpawn(spawner, ref picked));
		Assert.Equal(CollectableType.Magnet, picked);
	}

	[Fact]
	public void LevelUpIsSeenAcrossABoundaryAndItsBoostIsOfferedFreeOrForCoins()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1, 0f);
		// One point short of ScoreToLevelUp[0] leaves HasLevelledUp false. The next single point
		// crosses the boundary.
		GameData.Instance.AddScore(GameManager.ScoreToLevelUp[0] - 1);
		Assert.False(RunData.HasLevelledUp);
		GameData.Instance.AddScore(1);
		Assert.True(RunData.HasLevelledUp);
		Assert.Equal(1, GameData.Instance.GetCurrentCharacterLevelProgression().Level);
		PowerupType boost;
		int level;
		// Level 1 unlocks the magnet at no cost and level 6 offers it for 500. Level 0 unlocks
		// nothing.
		Assert.True(TC.GetUnlockedPowerUpAtLevel(1, out boost, out level));
		Assert.Equal(PowerupType.Magnet, boost);
		Assert.Equal(0f, TC.GetPowerUpPrice(boost, level));
		Assert.True(TC.GetUnlockedPowerUpAtLevel(6, out boost, out level));
		Assert.Equal(PowerupType.Magnet, boost);
		Assert.Equal(500f, TC.GetPowerUpPrice(boost, level));
		Assert.False(TC.GetUnlockedPowerUpAtLevel(0, out boost, out level));
	}

	[Fact]
	public void PostGameAdShowsOnEveryThirdWinAndLossesDoNotCount()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1);
		// The tally is found under the game UI clone and activated by hand, so
		// ShowBurstlyInterstitial can be called without finishing a run.
		CA_TallyScreen tally = GameObject.Find("TC_GameUI(Clone)").transform.Find("TallyScreen").GetComponent<CA_TallyScreen>();
		tally.gameObject.SetActive(true);
		// Both counters are reset so the counts below start from zero.
		AdsManager.Instance.BurstlyPostGameInterstitialShowAttemptCount = 0;
		AdsManager.Instance.BurstlyPostGameInterstitialShowCount = 0;
		RunData.Win = true;
		for (int i = 0; i < 4; i++)
		{
			tally.ShowBurstlyInterstitial();
			Do("wait 0.5");
		}
		// Four winning calls make four attempts but only two shows.
		Assert.Equal(4, AdsManager.Instance.BurstlyPostGameInterstitialShowAttemptCount);
		Assert.Equal(2, AdsManager.Instance.BurstlyPostGameInterstitialShowCount);
		RunData.Win = false;
		tally.ShowBurstlyInterstitial();
		// A loss leaves the attempt count at 4: it is not counted at all.
		Assert.Equal(4, AdsManager.Instance.BurstlyPostGameInterstitialShowAttemptCount);
	}

	[Fact]
	public void AScareCardPickedUpOnTheRightLaneIsWonAndSlidesInOnTheTally()
	{
		StartLevel(GameManager.Minigame.ToxicityChallenge, 1);
		WaitFor(() => TC_HUDData.Instance.ClockStarted, 5f);
		// A boost unlocked lets the right lane's spawners deal; a save with no card gets a scare card first.
		Player.BoostUnlockLevel[(int)CollectableType.Magnet] = 0;
		Do("key RightArrow");
		// Uses the default 60 s limit for the first scare card to be unlocked. That card must be
		// the one recorded as won in this run.
		WaitFor(() => Player.UnlockedScareCards.Count == 1);
		Assert.Equal(Player.UnlockedScareCards[0], RunData.ScareCardWon);
		WaitFor(() => Shown("TallyScreen"));
		// The card must slide in within 30 s of the tally appearing, with a texture in the dump.
		WaitFor(() => Shown("ScareCard"), 30f);
		Assert.Contains("ScareCard [texture", Show());
		Assert.Empty(EngineHost.Exceptions);
	}
}
