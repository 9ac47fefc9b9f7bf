/*
 * Boots to the main menu through StartOnMainMenu, then checks what the menu shows and how it
 * answers sent button messages, keys and plugin callbacks. These cover scene changes through the
 * loading screen, the exit popup, the web view, the referral store's input blocker, a queued voice
 * line and an offline start. StartOnMainMenu waits ten seconds and asserts the MainMenu scene, so
 * each test using it starts from the same settled menu.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests : Run
{
	void StartOnMainMenu()
	{
		Start();
		Do("wait 10");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void SceneChangeGoesThroughThePausingLoadingScreen()
	{
		StartOnMainMenu();
		Do("send MainMenu OnSettingsClicked");
		// Checked before any wait: the click pauses the flow and creates the black loading screen
		// at once. Three seconds later Settings is loaded, and both the pause and the screen are
		// gone.
		Assert.True(GameFlowManager.IsPaused());
		Assert.NotNull(GameObject.Find("LoadingScreen_Black(Clone)"));
		Do("wait 3");
		Assert.Equal("Settings", Application.loadedLevelName);
		Assert.False(GameFlowManager.IsPaused());
		Assert.Null(GameObject.Find("LoadingScreen_Black(Clone)"));
	}

	[Fact]
	public void MenuShowsCharacterMusicAdAndBanner()
	{
		StartOnMainMenu();
		Assert.NotNull(GameObject.Find("UI Root/MainMenu/CharacterParent/Mike(Clone)"));
		Assert.True(AudioManager.Instance.GetAudioNode("Music.Menu.MU_MonsU_MainMenu").IsPlaying());
		// By the time the menu is reached, the pre-game interstitial has been shown exactly once.
		Assert.Equal(1, AdsManager.Instance.BurstlyPreGameInterstitialShowCount);
		Assert.NotNull(GameObject.Find("UI Root/MainMenu/CyteraBanner"));
	}

	[Fact]
	public void RibbonsFollowTheSave()
	{
		StartOnMainMenu();
		Assert.Null(GameObject.Find("ShopNewRibbon"));
		// The flag is set on the live save while the menu is open. The ribbon is checked after
		// leaving to Settings and coming back, when the menu is built again.
		GameData.Instance.CurrentPlayerData.HasNewPowerUpUnlocked = true;
		Do("send MainMenu OnSettingsClicked\nwait 3\nsend Settings OnBackClicked\nwait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("ShopNewRibbon"));
	}

	[Fact]
	public void SecondTapWhileBusyDoesNothing()
	{
		StartOnMainMenu();
		// Both messages go in one step with no wait between them. The second arrives while the
		// first scene change runs and is ignored, so Settings rather than the shop is loaded.
		Do("send MainMenu OnSettingsClicked\nsend MainMenu OnClickShop\nwait 3");
		Assert.Equal("Settings", Application.loadedLevelName);
	}

	[Fact]
	public void EscapeAsksToExitAndNoGivesTheMenuBack()
	{
		StartOnMainMenu();
		Do("key Escape\nwait 1");
		Assert.True(PopupMenu.PopupActive);
		Assert.Contains("[label \"Do you really want to quit the game?\"]", Show());
		Do("send PopupMenuSingleton ClickOnNo\nwait 1");
		Assert.False(PopupMenu.PopupActive);
		// Escape is tried a second time, so declining once must not stop the popup from opening
		// again; after the second No the menu still changes scene.
		Do("key Escape\nwait 1");
		Assert.True(PopupMenu.PopupActive);
		Do("send PopupMenuSingleton ClickOnNo\nwait 1");
		Do("send MainMenu OnSettingsClicked\nwait 3");
		Assert.Equal("Settings", Application.loadedLevelName);
	}

	[Fact]
	public void MoreMonstersOpensTheWebViewAndEscapeClosesIt()
	{
		StartOnMainMenu();
		Do("send MainMenu OnClickMoreMonsters");
		// The web view opens after a delay: closed right after the message, open half a second
		// later. The audio stays paused until Escape closes the view.
		Assert.False(EtceteraAndroid.IsWebViewOpen);
		Do("wait 0.5");
		Assert.True(EtceteraAndroid.IsWebViewOpen);
		Assert.EndsWith("mu_goo_us.html", EtceteraAndroid.WebViewUrl);
		Assert.True(AudioManager.Instance.IsPaused);
		Do("key Escape\nwait 1.5");
		Assert.False(EtceteraAndroid.IsWebViewOpen);
		Assert.False(AudioManager.Instance.IsPaused);
		Assert.False(PopupMenu.PopupActive);
	}

	[Fact]
	public void MoreCyteraBlocksTheMenuUntilTheStoreIsDismissed()
	{
		StartOnMainMenu();
		Assert.Null(GameObject.Find("UI Root/MainMenu/inputBlocker"));
		// While the input blocker is up, the settings click is ignored and the scene stays
		// MainMenu; the store plugin's dismiss message removes the blocker at once.
		Do("send \"UI Root/MainMenu\" OnClickMoreCytera\nwait 0.5\nsend MainMenu OnSettingsClicked\nwait 3");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("UI Root/MainMenu/inputBlocker"));
		Do("send ReferralStorePlugin DismissMoreGames x");
		Assert.Null(GameObject.Find("UI Root/MainMenu/inputBlocker"));
		Do("wait 1.5\nsend MainMenu OnSettingsClicked\nwait 3");
		Assert.Equal("Settings", Application.loadedLevelName);
	}

	[Fact]
	public void QueuedVoiceLinePlaysOnceAssetsAreLoaded()
	{
		StartOnMainMenu();
		// The queued voice path is static. Within half a second the menu plays that group and
		// clears the field to the empty string.
		MainMenu.voToPlay = "SFX/Game/Sulley/VO/Select";
		Do("wait 0.5");
		Assert.True(AudioManager.Instance.GetAudioGroup("SFX/Game/Sulley/VO/Select").IsPlaying());
		Assert.Equal(string.Empty, MainMenu.voToPlay);
	}

	[Fact]
	public void OfflineStartReachesTheMenu()
	{
		// An offline start must still reach the menu within the same ten seconds.
		Start(offline: true);
		Do("wait 10");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
