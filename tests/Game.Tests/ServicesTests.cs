/*
 * Drives the game through Run's Start and Do, then checks engine objects, the save files in
 * DataFolder and the text tree that Show returns. Persistence tests change something, call
 * NewProcess so that the in-memory singletons are dropped, start again on the same DataFolder and
 * read the values back. A few tests call GameData or popup types directly without Start. Tests
 * that swap a static hook, such as EngineHost.Log or Console.Error, put it back before they
 * assert.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServicesTests : Run
{
	[Fact]
	public void SettingsAreAppliedSavedAndReadOnTheNextStart()
	{
		Start("Settings");
		// The first wait lets the Settings scene come up before the handlers are sent. The switch
		// values 0 and 1 come back as false and true in the check below.
		Do("wait 1\nsend Settings OnMusicSliderChanged 0.3\nsend Settings OnSoundSliderChanged 0.6\nsend Settings OnSubSwithChanged 0\nsend Settings OnAccSwitchChanged 1\nsend Settings OnAccSliderChanged 0.25");
		// The third argument compares to three decimal places, so a slider float such as 0.3
		// matches the node's volume.
		Assert.Equal(0.3f, AudioManager.Instance.GetAudioNode("Music").Volume, 3);
		Assert.Contains("<MusicVolume>0.3</MusicVolume>", File.ReadAllText(Path.Combine(DataFolder, "SavedGameSettings")));
		// NewProcess clears GameData and every UnityService instance, so the second Start has to
		// read SavedGameSettings from disk rather than reuse memory.
		NewProcess();
		Start("Settings");
		Do("wait 1");
		GameSettings settings = ManagerSingleton<SettingsManager>.Instance.GameSettings;
		Assert.Equal(new object[] { 0.3f, 0.6f, false, true, 0.25f }, new object[] { settings.MusicVolume, settings.SFXVolume, settings.EnableSubtitles, settings.UseAccelerometer, settings.AccelerometerSensitivity });
		Assert.Equal(0.3f, AudioManager.Instance.GetAudioNode("Music").Volume, 3);
		Assert.Contains("SliderMusic [slider 0.3]", Show());
		Do("send Settings OnResetClicked");
		// OnResetClicked on its own already puts the music volume back to 1, before the popup has
		// been answered.
		Assert.Equal(1f, ManagerSingleton<SettingsManager>.Instance.GameSettings.MusicVolume);
		// The reset popup's Yes goes back to the defaults, not to the saved file.
		Do("send Settings OnResetPopupResult true");
		Assert.Contains("SliderAccelerometerSensitivity [slider 0.5]", Show());
		// The answer rewrites the file, so the saved accelerometer switch returns to false.
		Assert.Contains("<UseAccelerometer>false</UseAccelerometer>", File.ReadAllText(Path.Combine(DataFolder, "SavedGameSettings")));
	}

	[Fact]
	public void SocialLoginIsRefusedAndTheButtonsSaySo()
	{
		Start("Settings");
		// A wait follows each login attempt so that the refusal has reached the buttons before the
		// objects are looked up.
		Do("wait 1\nsend Settings OnFacebookClick\nwait 1\nsend Settings OnTwitterClick\nwait 1");
		Assert.NotNull(GameObject.Find("FacebookLoggedOut"));
		Assert.Null(GameObject.Find("FacebookLoggedIn"));
		Assert.NotNull(GameObject.Find("TwitterLoggedOut"));
		Assert.Null(GameObject.Find("TwitterLoggedIn"));
		// Three seconds covers the scene change to About.
		Do("send Settings OnInfoClicked\nwait 3");
		Assert.Equal("About", Application.loadedLevelName);
	}

	[Fact]
	public void PagesOpenInTheWebViewAndAboutGoesBack()
	{
		Start("Settings");
		// Opening the web view pauses game flow. Escape then has to close it, unpause and leave
		// the player on Settings.
		Do("wait 1\nsend Settings OnClickTermsOfUse\nwait 0.2");
		Assert.True(EtceteraAndroid.IsWebViewOpen);
		Assert.Equal(SellariaLocalization.Instance.GetValue("TermsOfUse_URL_Android"), EtceteraAndroid.WebViewUrl);
		Assert.True(GameFlowManager.IsPaused());
		Do("key Escape\nwait 0.2");
		Assert.False(EtceteraAndroid.IsWebViewOpen);
		Assert.False(GameFlowManager.IsPaused());
		Assert.Equal("Settings", Application.loadedLevelName);
		Do("wait 1.5\nsend Settings OnInfoClicked\nwait 3");
		// The expected label is built from Application.unityVersion, so the check follows whatever
		// engine runs the test.
		Assert.Contains("[label \"Created with Unity " + Application.unityVersion + "\"]", Show());
		Do("send About OnBackClicked\nwait 3");
		Assert.Equal("Settings", Application.loadedLevelName);
	}

	[Fact]
	public void SaveHoldsProgressAcrossStarts()
	{
		Start();
		// Ten seconds lets the start-up scenes finish before the save is touched.
		Do("wait 10");
		GameData data = GameData.Instance;
		data.AddCoins(500);
		data.AddSecondChances(2);
		data.AddScore(70000);
		data.IncreaseBoostItemLevel((PowerupType)0, 2);
		data.CurrentPlayerData.HasNewScareCardUnlocked = true;
		// Save has to come before NewProcess, which drops the GameData instance that holds these
		// values in memory.
		GameData.Save();
		NewProcess();
		Start();
		Do("wait 10");
		data = GameData.Instance;
		Assert.Equal(500, data.CurrentPlayerData.Coins);
		Assert.Equal(2, data.CurrentPlayerData.SecondChanceCount);
		Assert.Equal(70000, data.GetCurrentCharacterLevelProgression().CumulativeScore);
		// The level is checked against the same score-to-level function rather than a fixed
		// number.
		Assert.Equal(GameManager.GetLevelByCumulativeScore(70000), data.PlayerLevel);
		Assert.Equal(2, data.CurrentPlayerData.BoostUnlockLevel[0]);
		Assert.NotNull(GameObject.Find("ScareCardNewRibbon"));
	}

	[Fact]
	public void CoinsNeverGoBelowZeroAndLevelsFollowTheCumulativeScore()
	{
		// No Start here: only GameData and the level table are used.
		GameData data = GameData.Instance;
		data.AddCoins(100);
		// Spending 250 out of 100 clamps Coins at 0, while TotalCoins keeps the 100 that was
		// earned.
		data.SpendCoins(250);
		Assert.Equal(0, data.CurrentPlayerData.Coins);
		Assert.Equal(100, data.CurrentPlayerData.TotalCoins);
		Assert.Equal(0, GameManager.GetLevelByCumulativeScore(0));
		// The asserts show a level boundary at 60000, and a later one no higher than 225000.
		Assert.True(GameManager.GetLevelByCumulativeScore(60000) > GameManager.GetLevelByCumulativeScore(59999));
		Assert.True(GameManager.GetLevelByCumulativeScore(60000 + 165000) > GameManager.GetLevelByCumulativeScore(60000));
		data.AddScore(75000000);
		// The flag is cleared so the next AddScore shows whether it would set it again. After the
		// large score, one more point leaves the level at 34 and sets no level-up.
		data.CurrentRunData.HasLevelledUp = false;
		data.AddScore(1);
		Assert.Equal(34, data.PlayerLevel);
		Assert.False(data.CurrentRunData.HasLevelledUp);
	}

	[Fact]
	public void BestDataKeepsTheBestOfEachScore()
	{
		// Merging keeps 120 coins (not 90) and distance 30 (not 10). Win stays true although the
		// new run lost, and Played is taken from the new run.
		GameData.RunData best = new GameData.RunData { Coins = 120, DistanceScore = 10, Win = true };
		best.MergeBestData(new GameData.RunData { Coins = 90, DistanceScore = 30, Win = false, Played = true });
		Assert.Equal(120, best.Coins);
		Assert.Equal(30, best.DistanceScore);
		Assert.True(best.Win);
		Assert.True(best.Played);
	}

	[Fact]
	public void AchievementsAreQueuedWhileNotSignedIn()
	{
		// The log hook is swapped to collect start-up lines and is restored right after the waits.
		// AGSClient.release() is called before Start.
		System.Action<string> log = EngineHost.Log;
		string lines = "";
		EngineHost.Log = line => lines += line + "\n";
		AGSClient.release();
		Start();
		Do("wait 10");
		EngineHost.Log = log;
		Assert.Contains("GameCenterService Service is not ready", lines);
		GameCenterService service = UnityService<GameCenterService>.Instance;
		Assert.False(service.IsLogged);
		service.ReportAchievementCounter(GameCenterData.AchievementType.BigBucks, 1);
		// The private queue is read by reflection. Its count is taken before SendAchievements and
		// compared after it, so an unchanged count shows that nothing was sent while logged out.
		Dictionary<string, float> queued = (Dictionary<string, float>)typeof(GameCenterService).GetField("_achievementsToPost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
		int count = queued.Count;
		service.SendAchievements();
		Assert.True(count > 0);
		Assert.Equal(count, queued.Count);
	}

	[Fact]
	public void AnalyticsEventsReachTheAnalyticsService()
	{
		StringWriter log = new StringWriter();
		TextWriter error = System.Console.Error;
		// Console.Error is redirected to catch the event text. The finally block restores it even
		// if the send throws, so later tests write to the real stream.
		System.Console.SetError(log);
		try
		{
			AnalyticsEvent.SendAppEnd();
		}
		finally
		{
			System.Console.SetError(error);
		}
		Assert.Contains("app_end", log.ToString());
	}

	[Fact]
	public void MusicCrossfadesAndQueuesAndFollowsPause()
	{
		Start();
		Do("wait 10");
		AudioManager audio = AudioManager.Instance;
		// After 2 seconds the menu music has stopped and the jingle plays. After 4 more seconds
		// the queued track has taken over.
		audio.PlayMusic("Music.Game.Win.MU_MonsU_Victory_Jingle");
		audio.QueueMusic("Music.Game.Toxicity.MU_MonsU_Toxicity");
		Do("wait 2");
		Assert.False(audio.GetAudioNode("Music.Menu.MU_MonsU_MainMenu").IsPlaying());
		Assert.True(audio.GetAudioNode("Music.Game.Win.MU_MonsU_Victory_Jingle").IsPlaying());
		Do("wait 4");
		Assert.True(audio.GetAudioNode("Music.Game.Toxicity.MU_MonsU_Toxicity").IsPlaying());
		audio.PauseAudioManager(true);
		Assert.True(audio.IsPaused);
	}

	[Fact]
	public void StatusBarCallbackAndQualitySettingsReachTheGame()
	{
		Start();
		Do("wait 10");
		bool? visible = null;
		// The callback is replaced with one that records its argument, and the change is then
		// delivered as a message to the singleton object.
		AndroidSettingsManager.Instance.StatusBarVisibilityChanged = v => visible = v;
		Do("send AndroidSettingsManagerSingleton StatusBarVisibilityChanged true");
		Assert.True(visible);
		Assert.True(QualityManager.IsValid());
		Assert.False(QualityManager.Instance.IsDisabledOnDevice("Shadows"));
		// The component acts as soon as it is added. With no setting disabled the object stays
		// active, and after TestAllSettingsDisabled a new object starts inactive.
		Assert.True(new GameObject("Shadow").AddComponent<DisableOnDevice>().gameObject.activeSelf);
		QualityManager.Instance.TestAllSettingsDisabled = true;
		Assert.False(new GameObject("Shadow").AddComponent<DisableOnDevice>().gameObject.activeSelf);
	}

	[Fact]
	public void BannerClickOpensItsPageAndAdsAreDismissedAtOnce()
	{
		Start();
		Do("wait 10");
		Assert.True(GameObject.Find("UI Root/MainMenu/CyteraBanner").GetComponent<UITexture>().mainTexture != null);
		Do("send CyteraBannerButton OnClick\nwait 0.2");
		// The web view opens the banner address held in the loaded AdManager_Data.
		Assert.Equal(AssetBundleJSONDataLoader<AdManager_Data>.Instance.CyteraBannerURL, EtceteraAndroid.WebViewUrl);
		Do("key Escape\nwait 0.2");
		BurstlyInterstitial ad = GameObject.Find("UI Root/MainMenu").GetComponent<MainMenu>().BurstlyPreGameAd;
		// The pre-game ad reports done and the ad volume factor is 1, so no ad is holding the
		// sound down.
		Assert.True(ad.IsDone);
		Assert.Equal(1f, AudioManager.Instance.VolumeFactorForAd);
	}
}
