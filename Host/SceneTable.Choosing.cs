// The Host's table for choosing a game (jobs D1-D6): game selection, level select, character select, the tutorial
// movie, the info popup with each mini-game's help pages, and the capsule and page-dot prefabs these screens copy.
// The menus sit under an orthographic camera on their UI root, scaled so that a local unit is a screen pixel (NGUI's
// UIRoot), which lets a touch reach a capsule's collider.
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// The world size of a screen pixel: the stand-in camera shows 2 world units over the screen's 720 pixels.
	/// </summary>
	const float kScreenPixel = 2f / 720f;

	static readonly string[] InfoTabSets = { "CA", "TC", "ATP", "HAS", "DSTT", "SS" };

	static partial void RegisterChoosing()
	{
		EngineHost.RegisterScene("GameSelection", GameSelection);
		EngineHost.RegisterScene("LevelSelection", LevelSelection);
		EngineHost.RegisterScene("CharacterSelect", CharacterSelect);
		EngineHost.RegisterScene("PreTutorialMovie", () => Obj("PreTutorialMovie").AddComponent<PreTutorialMovieMenu>());

		EngineHost.RegisterPrefab("UIWindow/PopupInfo", PopupInfo);
		for (int i = 0; i < InfoTabSets.Length; i++)
		{
			// Chase Archie and Toxicity Challenge have a few help pages, the games to come one.
			int pages = i == 0 ? 4 : (i == 1 ? 3 : 1);
			string tabs = "PopupInfoTabs" + InfoTabSets[i];
			EngineHost.RegisterPrefab("UIWindow/" + tabs, () => HelpPages(tabs, pages));
		}
		EngineHost.RegisterPrefab("Choosing/GameCapsule", GameCapsule);
		EngineHost.RegisterPrefab("Choosing/LevelCapsule", LevelCapsule);
		EngineHost.RegisterPrefab("Choosing/CharacterCapsule", CharacterCapsule);
		EngineHost.RegisterPrefab("Choosing/SelectDot", () => Add<UISprite>("SelectDot").gameObject.AddComponent<GameSelectionSelectDot>().gameObject);
	}

	/// <summary>
	/// A menu's UI root: the camera that shows it, a local unit a pixel, and the buttons its code finds by name.
	/// </summary>
	static void MenuCamera(GameObject root, params string[] buttons)
	{
		root.AddComponent<Camera>();
		root.tag = "MainCamera";
		root.transform.localScale = Vector3.one * kScreenPixel;
		foreach (string name in buttons)
			NavButton(name, root);
	}

	/// <summary>
	/// A button that key and pad navigation can select (its links point at itself: the screens move the selection).
	/// </summary>
	static GameObject NavButton(string name, GameObject parent)
	{
		UIButtonKeys keys = Add<UIButtonKeys>(name, parent);
		keys.selectOnClick = keys.selectOnUp = keys.selectOnDown = keys;
		return keys.gameObject;
	}

	/// <summary>
	/// A touch zone of width by height pixels.
	/// </summary>
	static InputControl CapsuleZone(string name, GameObject parent, float width, float height)
	{
		InputControl zone = Add<InputControl>(name, parent);
		zone.gameObject.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f);
		return zone;
	}

	static GameObject LoadTemplate(string path)
	{
		return (GameObject)Resources.Load(path);
	}

	// ---- game selection ----

	static void GameSelection()
	{
		GameSelection menu = Window<GameSelection>("GameSelection", root => MenuCamera(root, "Button_MainMenu"));
		GameObject go = menu.gameObject;
		menu.CapsuleObject = Obj("Capsules", go);
		menu.CapsulePrefab = LoadTemplate("Choosing/GameCapsule");
		menu.SelectDotObject = Obj("SelectDots", go);
		menu.SelectDotPrefab = LoadTemplate("Choosing/SelectDot");
		menu.PlayerLevel = Label("PlayerLevel", go);
		menu.GameTitle = Label("GameTitle", go);
		menu.LittleCard = Add<LittleCard>("LittleCard", go);
		menu.MinigameDataList = new List<GameSelection.MiniGameData>();
		for (GameManager.Minigame game = GameManager.Minigame.ChaseArchie; game < GameManager.Minigame.Count; game++)
		{
			GameSelection.MiniGameData data = new GameSelection.MiniGameData();
			data.MiniGame = game;
			data.Playable = game <= GameManager.Minigame.ToxicityChallenge;
			data.HasTutorial = data.Playable;
			// Chase Archie ships with the game; Toxicity Challenge is downloaded.
			data.BundleID = game == GameManager.Minigame.ToxicityChallenge ? "Toxicity" : null;
			data.BaseTexture = new Texture2D(600, 500);
			data.BaseTexture.name = "Image_GameCapsule_" + game;
			menu.MinigameDataList.Add(data);
		}
		// The list's last entry gets no capsule (GameSelection builds Count - 1).
		menu.MinigameDataList.Add(new GameSelection.MiniGameData());
	}

	static GameObject GameCapsule()
	{
		GameCapsule capsule = Add<GameCapsule>("GameCapsule");
		GameObject go = capsule.gameObject;
		capsule.Background = Add<UITexture>("Background", go);
		GameObject bottom = Obj("BottomPart", go);
		capsule.BottomPart = bottom.transform;
		capsule.LabelTotalScoreTitle = Label("LabelTotalScoreTitle", bottom);
		capsule.LabelTotalScore = Label("LabelTotalScore", bottom);
		capsule.LabelStarCount = Label("LabelStarCount", bottom);
		GameObject download = Obj("BottomPartDownload", go);
		capsule.BottomPartDownload = download.transform;
		capsule.DownloadProgressSlider = Add<UISlider>("DownloadProgressSlider", download);
		capsule.LabelComingSoon = Label("LabelComingSoon", go, "CharacterCapsule_ComingSoon");
		capsule.Input = CapsuleZone("Input", go, 600f, 500f);
		return go;
	}

	// ---- level select ----

	static void LevelSelection()
	{
		LevelSelect menu = Window<LevelSelect>("LevelSelection", root => MenuCamera(root, "Info", "Button_MainMenu"));
		GameObject go = menu.gameObject;
		// The strip moves in its parent's units, where a page (DistanceBetweenPages) is a screen's width.
		GameObject pages = Obj("Pages", go);
		pages.transform.localScale = Vector3.one * (Screen.width / menu.DistanceBetweenPages);
		menu.CapsulesGameObject = Obj("Capsules", pages);
		menu.CapsulesZoneTopLeft = Obj("CapsulesZoneTopLeft", go);
		menu.CapsulesZoneTopLeft.transform.localPosition = new Vector3(-600f, 250f, 0f);
		menu.CapsulesZoneBottomRight = Obj("CapsulesZoneBottomRight", go);
		menu.CapsulesZoneBottomRight.transform.localPosition = new Vector3(600f, -250f, 0f);
		menu.CapsuleZoneCellPixelWidth = 200f;
		menu.CapsuleZoneCellPixelHeight = 200f;
		menu.CapsulePrefab = LoadTemplate("Choosing/LevelCapsule");
		menu.SelectDotObject = Obj("SelectDots", go);
		menu.SelectDotPrefab = LoadTemplate("Choosing/SelectDot");
		menu.LabelLevel = Label("LabelLevel", go);
		menu.LabelTitle = Label("LabelTitle", go);
		LevelDebugMenu(menu);
		menu.LittleCard = Add<LittleCard>("LittleCard", go);
	}

	static GameObject LevelCapsule()
	{
		LevelCapsule capsule = Add<LevelCapsule>("LevelCapsule");
		GameObject go = capsule.gameObject;
		capsule.BackGround = Add<UISprite>("BackGround", go);
		capsule.LabelNew = Label("LabelNew", go);
		capsule.LabelPlayed = Label("LabelPlayed", go);
		capsule.Stars = Obj("Stars", go);
		capsule.StarSprites = new List<UISprite>();
		for (int i = 1; i <= 3; i++)
			capsule.StarSprites.Add(Add<UISprite>("Star" + i, capsule.Stars));
		capsule.BackgroundSpriteNameLocked = "level_locked";
		capsule.BackgroundSpriteNameNew = "level_new";
		capsule.BackgroundSpriteNamePlayed = "level_played";
		capsule.BackgroundSpriteNameFinished = "level_finished";
		capsule.StarSpriteNameEmpty = "star_empty";
		capsule.StarSpriteNameFilled = "star_filled";
		return go;
	}

	// ---- info popup ----

	static GameObject PopupInfo()
	{
		PopupInfo popup = Add<PopupInfo>("PopupInfo");
		GameObject go = popup.gameObject;
		popup.TabIconsParent = Obj("TabIcons", go);
		for (int i = 1; i <= 5; i++)
			Add<UISprite>("TabIcon" + i, popup.TabIconsParent);
		popup.PopupsParent = Obj("Popups", go);
		popup.TabSelectedColor = Color.white;
		popup.TabUnselectedColor = Color.grey;
		popup.ReplayTutorialButton = NavButton("ButtonTutorial", go);
		popup.ReplayTutorialButton.AddComponent<UIButtonSound>();
		popup.MovieButton = NavButton("ButtonVideo", go);
		NavButton("ButtonClose", go);
		return go;
	}

	/// <summary>
	/// A mini-game's help pages, "Popup1" to "PopupN" (the popup orders them by name).
	/// </summary>
	static GameObject HelpPages(string name, int count)
	{
		GameObject tabs = Obj(name);
		for (int i = 1; i <= count; i++)
			Add<UITexture>("Page", Obj("Popup" + i, tabs));
		return tabs;
	}

	// ---- character select ----

	static void CharacterSelect()
	{
		CharacterSelection menu = Window<CharacterSelection>("CharacterSelect", root => MenuCamera(root, "Button_MainMenu"));
		GameObject go = menu.gameObject;
		menu.CapsuleObject = Obj("Capsules", go);
		menu.CapsulePrefab = LoadTemplate("Choosing/CharacterCapsule");
		menu.SelectDotObject = Obj("SelectDots", go);
		menu.SelectDotPrefab = LoadTemplate("Choosing/SelectDot");
		menu.MaxAcceleration = 8000f;
		menu.MaxSpeed = 30000f;
		menu.DistanceBetweenCapsules = 800f;
		menu.DistanceBetweenSelectedDots = 35f;
		menu.CharacterDataList = new List<CharacterSelection.CharacterData>();
		for (GameManager.Characters character = GameManager.Characters.Mike; character < GameManager.Characters.Count; character++)
		{
			CharacterSelection.CharacterData data = new CharacterSelection.CharacterData();
			data.Character = character;
			data.SpriteName = "portrait_" + character.ToString().ToLower();
			// Mike and Sulley ship with the game; the other monsters are downloaded.
			data.BundleID = character >= GameManager.Characters.Squishie ? "Monsters" : null;
			menu.CharacterDataList.Add(data);
		}
		// The list's last entry gets no capsule (CharacterSelection builds Count - 1).
		menu.CharacterDataList.Add(new CharacterSelection.CharacterData());
	}

	static GameObject CharacterCapsule()
	{
		CharacterCapsule capsule = Add<CharacterCapsule>("CharacterCapsule");
		GameObject go = capsule.gameObject;
		capsule.Portrait = Add<UISprite>("Portrait", go);
		capsule.LabelCharacterName = Label("LabelCharacterName", go);
		capsule.LabelStudent = Label("LabelStudent", go);
		capsule.ButtonObject = Add<UIButton>("Button", go).gameObject;
		capsule.SelectButton = Obj("SelectButton", capsule.ButtonObject).transform;
		capsule.SelectButtonLabel = Label("SelectButtonLabel", capsule.SelectButton.gameObject);
		capsule.SelectButtonLabel.transform.localPosition = new Vector3(20f, 0f, 0f);
		capsule.SpriteCoin = Add<UISprite>("SpriteCoin", capsule.SelectButton.gameObject);
		capsule.SelectedButton = Obj("SelectedButton", capsule.ButtonObject).transform;
		return go;
	}
}
