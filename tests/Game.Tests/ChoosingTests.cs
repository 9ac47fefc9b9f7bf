/*
 * Drives the game-selection, level-selection, info-popup and character-selection screens with
 * scripted keys, swipes and sent messages. It checks the results on the text dump returned by
 * Show, on the loaded scene name and on the save. Count and Texts read that dump with regular
 * expressions, so they rely on its 'Name [label "text"]' form. Downloaded copies files from the
 * Amps folder beside the resources root into the data folder before Start, so the game finds them
 * as already downloaded. Several tests change GameData's current player after Start and before the
 * keys that open a screen, so that screen is built from the changed save.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs D1-D6: choosing a game, a level and a monster, with the info popup and the tutorial movie.
/// </summary>
public class ChoosingTests : Run
{
	/// <summary>
	/// Index into the per-game arrays of the save (MiniGamesUnlockDifficultyLevel, RunsBestData),
	/// taken from the enum value of the Toxicity Challenge game.
	/// </summary>
	const int kToxicity = (int)GameManager.Minigame.ToxicityChallenge;

	/// <summary>
	/// Counts non-overlapping literal occurrences. Regex.Escape keeps characters such as the
	/// brackets in "GameCapsule(Clone)" or "[label" from acting as pattern syntax. For example,
	/// "aa" in "aaaa" counts 2, not 3.
	/// </summary>
	static int Count(string text, string part)
	{
		return Regex.Matches(text, Regex.Escape(part)).Count;
	}

	/// <summary>
	/// The texts of the shown labels named name, in screen order.
	/// </summary>
	static string[] Texts(string screen, string name)
	{
		// Group 1 captures the text between the quotes, which cannot itself contain a quote. For
		// the dump entry 'SelectButtonLabel [label "2000"]' with name "SelectButtonLabel" it
		// yields "2000", and the results keep the order of the matches in the dump.
		return Regex.Matches(screen, Regex.Escape(name) + " \\[label \"([^\"]*)\"\\]").Select(m => m.Groups[1].Value).ToArray();
	}

	/// <summary>
	/// Leaves files in the data folder as the download service does.
	/// </summary>
	void Downloaded(params string[] names)
	{
		// File.Copy is called without overwrite, so a name given twice, or a file already in the
		// data folder, makes it throw.
		Directory.CreateDirectory(DataFolder);
		foreach (string name in names)
			File.Copy(Path.Combine(EngineHost.ResourcesRoot, "..", "Amps", name), Path.Combine(DataFolder, name));
	}

	[Fact]
	public void GameSelectionShowsEachGameAndBrowsesBySwipeAndKeys()
	{
		Start("GameSelection");
		// A vertical swipe leaves the strip on the first game.
		Do("wait 1\nswipe 640 100 640 600\nwait 1");
		string screen = Show();
		Assert.Equal(6, Count(screen, "GameCapsule(Clone)"));
		Assert.Equal(4, Count(screen, "[label \"Coming soon\"]"));
		Assert.Contains("BottomPartDownload", screen);
		Assert.Contains("GameTitle [label \"Chase Archie\"]", screen);
		Assert.Contains("PlayerLevel [label \"1\"]", screen);
		Do("key RightArrow\nwait 1");
		Assert.Contains("GameTitle [label \"Toxicity Challenge\"]", Show());
		// From the second game, six forward swipes are more steps than games remain. Landing on
		// Scare Simulator shows the strip stops at its end, since a wrap by six would land back on
		// Toxicity Challenge.
		for (int i = 0; i < 6; i++)
			Do("swipe 900 360 300 360\nwait 0.5");
		Assert.Contains("GameTitle [label \"Scare Simulator\"]", Show());
		Do("swipe 300 360 900 360\nwait 1");
		Assert.Contains("GameTitle [label \"Don't Scare the Teen\"]", Show());
		Assert.Single(Regex.Matches(Show(), "dot_selected"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FirstLaunchDownloadsTheGameThenStartsItsTutorialAfterTheMovie()
	{
		Start();
		// The script waits out the boot, opens game selection from the menu, moves to the second
		// game and presses Return. Nothing has been downloaded yet, so the download prompt
		// appears.
		Do("wait 10\nsend MainMenu Play\nwait 3\nkey RightArrow\nwait 1\nkey Return\nwait 1");
		Assert.Contains("This game must be downloaded first", Show());
		Do("send PopupMenuSingleton ClickOnYes\nwait 3");
		Assert.Equal("DownloadScene", Application.loadedLevelName);
		// The download screen asks first on the game's first run only.
		if (PopupMenu.PopupActive)
			Do("send PopupMenuSingleton ClickOnYes");
		Do("wait 10");
		Assert.Equal("GameSelection", Application.loadedLevelName);
		Do("key RightArrow\nwait 1\nkey Return\nwait 3");
		Assert.Equal("PreTutorialMovie", Application.loadedLevelName);
		Assert.EndsWith("Video_Tutorial_TC.mp4", SellariaMoviePlayer.CurrentPath);
		Do("send SellariaMoviePlayer MovieFinished\nwait 4");
		Assert.Equal("ToxicityChallenge_GameplaySetup", Application.loadedLevelName);
		Assert.Equal(0, GameManager.SelectedDifficulty);
	}

	[Fact]
	public void LevelSelectShowsTheSaveAndStartsOnlyOpenLevels()
	{
		Downloaded("Toxicity.unity3d");
		Start("GameSelection");
		GameData.PlayerData player = GameData.Instance.CurrentPlayerData;
		// Unlock value 2 opens the levels labelled 1 and 2. The first is marked played with two
		// stars, so it shows its played label and two filled stars, and the second shows as new.
		player.MiniGamesUnlockDifficultyLevel[kToxicity] = 2;
		player.RunsBestData[kToxicity].LevelData[1].Played = true;
		player.RunsBestData[kToxicity].LevelData[1].StarCount = 2;
		Do("key RightArrow\nwait 1\nkey Return\nwait 3");
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		string screen = Show();
		Assert.Contains("LabelPlayed [label \"1\"]", screen);
		Assert.Equal(2, Count(screen, "star_filled"));
		Assert.Contains("LabelNew [label \"2\"]", screen);
		Assert.Equal(28, Count(screen, "level_locked"));
		// Right and Return reach a locked slot, which brings the popup. After OK, Left and Return
		// start the game with SelectedDifficulty 2, the unlock value set above.
		Do("key RightArrow\nkey Return\nwait 1");
		Assert.Contains("Finish the previous stage", Show());
		Do("send PopupMenuSingleton ClickOnOk\nwait 1\nkey LeftArrow\nkey Return\nwait 3");
		Assert.Equal(2, GameManager.SelectedDifficulty);
		Assert.Equal("ToxicityChallenge_GameplaySetup", Application.loadedLevelName);
	}

	[Fact]
	public void AFreshSaveOpensLevelSelectOnItsFirstLevelLockedAndBackLeaves()
	{
		// Set before Start, so the level-selection scene opens for Chase Archie without going
		// through game selection.
		GameManager.CurrentMinigame = GameManager.Minigame.ChaseArchie;
		Start("LevelSelection");
		// The vertical swipe must not move the page: the first page dot in the dump is still the
		// selected one.
		Do("wait 1\nswipe 640 100 640 600\nwait 1");
		Assert.Equal("dot_selected", Regex.Match(Show(), "dot_(not_)?selected").Value);
		// On a fresh save all 30 slots are locked, so Return on the first slot gives the same
		// popup as any other locked level.
		Assert.Equal(30, Count(Show(), "level_locked"));
		Do("key Return\nwait 1");
		Assert.Contains("Finish the previous stage", Show());
		Do("send PopupMenuSingleton ClickOnOk\nwait 1\nkey Escape\nwait 3");
		Assert.Equal("GameSelection", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void InfoPopupPagesOffersTheMissingMovieAndReplaysTheTutorial()
	{
		GameManager.CurrentMinigame = GameManager.Minigame.ChaseArchie;
		Start("LevelSelection");
		Do("key I\nwait 1");
		Assert.Contains("Popup1", Show());
		Do("key RightArrow\nwait 1\nswipe 900 360 300 360\nwait 1");
		Assert.Contains("Popup3", Show());
		Assert.DoesNotContain("Popup1", Show());
		// The movie is not in the data folder here, so watching the intro asks to download it. No
		// declines, and the replay button then starts the tutorial from the menu at difficulty 0.
		Do("send PopupInfoSingleton OnWatchIntroClick\nwait 1");
		Assert.Contains("This movie must be downloaded first", Show());
		Do("send PopupMenuSingleton ClickOnNo\nwait 1\nsend PopupInfoSingleton OnReplayTutorialClick\nwait 3");
		Assert.True(GameManager.sIsTutorialFromMenu);
		Assert.Equal(0, GameManager.SelectedDifficulty);
		Assert.Equal("ChaseArchie_GameplaySetup", Application.loadedLevelName);
		// The flag is static and outlives this test, so it is reset here.
		GameManager.sIsTutorialFromMenu = false;
	}

	[Fact]
	public void IntroMovieFromTheInfoPopupPlaysThenReopensLevelSelectWithThePopup()
	{
		// Both the bundle and the movie are present before boot, so neither the game choice nor
		// the intro asks to download.
		Downloaded("Toxicity.unity3d", "Video_Tutorial_TC.mp4");
		Start();
		Do("wait 10");
		GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[kToxicity] = 1;
		Do("send MainMenu Play\nwait 3\nkey RightArrow\nwait 1\nkey Return\nwait 3");
		Do("send LevelSelection OnInfoButtonClicked\nwait 1\nsend PopupInfoSingleton OnWatchIntroClick\nwait 3");
		Assert.Equal("PreTutorialMovie", Application.loadedLevelName);
		Assert.True(SellariaMoviePlayer.IsPlaying);
		// After the movie the game returns to level selection and reopens the info popup the movie
		// was started from.
		Do("send SellariaMoviePlayer MovieFinished\nwait 4");
		Assert.Equal("LevelSelection", Application.loadedLevelName);
		Assert.True(PopupInfo.PopupActive);
		Assert.False(SellariaMoviePlayer.IsPlaying);
	}

	[Fact]
	public void CharacterSelectBuysWithEnoughCoinsSelectsSavesAndGoesBack()
	{
		Start();
		// Clicking the little card opens character selection; one right arrow and Return try to
		// buy Sulley while the save has too few coins.
		Do("wait 10\nsend LittleCard OnCardClicked\nwait 3\nkey RightArrow\nwait 1\nkey Return\nwait 1");
		Assert.Contains("You do not have enough coins", Show());
		GameData.PlayerData player = GameData.Instance.CurrentPlayerData;
		// Coins equal to exactly Sulley's price, so the purchase leaves 0, which the next assert
		// checks.
		player.Coins = GameSettings_Data.GetPriceOfCharacter(GameManager.Characters.Sulley);
		Do("send PopupMenuSingleton ClickOnOk\nwait 1\nkey Return\nwait 1");
		Assert.Equal(0, player.Coins);
		Assert.True(player.CharacterLockStatus[(int)GameManager.Characters.Sulley]);
		// Return on the bought character selects it and goes back to the menu. The menu then shows
		// Sulley's card, and the choice is written to savegamedata.xml in the data folder.
		Do("key Return\nwait 4");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Contains("CardSprite [sprite card_sullivan]", Show());
		Assert.Contains("<CurrentCharacter>Sulley</CurrentCharacter>", File.ReadAllText(Path.Combine(DataFolder, "savegamedata.xml")));
	}

	[Fact]
	public void CharacterCapsulesShowPriceDownloadOrSelectedAndTheLevelGate()
	{
		Start("CharacterSelect");
		GameData.Instance.CurrentPlayerData.CharacterLockStatus[(int)GameManager.Characters.Squishie] = true;
		CharacterSelection.initDone = true;
		Do("wait 1");
		string screen = Show();
		// Capsule texts in screen order: two prices around a Download label for a character not
		// yet downloaded. The student label is followed by the level gates 20, 23 and 26, and
		// exactly one capsule shows as selected.
		Assert.Equal(new[] { "2000", "Download", "6000" }, Texts(screen, "SelectButtonLabel"));
		Assert.Equal(new[] { "Student", "Level 20", "Level 23", "Level 26" }, Texts(screen, "LabelStudent"));
		Assert.Single(Regex.Matches(screen, "SelectedButton"));
		// Return on a capsule whose character is not downloaded gives the download prompt, and No
		// keeps the scene on CharacterSelect.
		Do("key RightArrow\nwait 1\nkey RightArrow\nwait 1\nkey Return\nwait 1");
		Assert.Contains("This monster must be downloaded first", Show());
		Do("send PopupMenuSingleton ClickOnNo\nwait 1");
		Assert.Equal("CharacterSelect", Application.loadedLevelName);
	}
}
