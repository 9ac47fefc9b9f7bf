// The Host's scene and prefab table: for each scene that the game loads and each prefab that it loads from Resources,
// the game's components that its objects carry and the few values that a job needs. Scenes and prefabs are not
// Unity files here; every other serialized reference gets a blank placeholder from the engine stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// Registers every scene and prefab with the engine stand-in.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene("DevSplash", DevSplash);
		EngineHost.RegisterScene("MainMenu", MainMenu);
		EngineHost.RegisterScene("DownloadScene", () => Window<DownloadingScreen>("DownloadingScreen", SplashPanel));
		EngineHost.RegisterScene("Settings", Settings);
		EngineHost.RegisterScene("About", About);

		RegisterMinigames();
		RegisterChoosing();
		RegisterStore();

		EngineHost.RegisterPrefab("LoadingScreen_Black", () => FadingLoadingScreen("LoadingScreen_Black"));
		EngineHost.RegisterPrefab("LoadingScreen_ChaseArchie", () => NGUILoadingScreen("LoadingScreen_ChaseArchie"));
		EngineHost.RegisterPrefab("LoadingScreen_ToxicityChallenge", () => NGUILoadingScreen("LoadingScreen_ToxicityChallenge"));
		EngineHost.RegisterPrefab("UIWindow/PopupDialog", PopupDialog);
		for (GameManager.Characters c = GameManager.Characters.Mike; c < GameManager.Characters.Count; c++)
		{
			string name = c.ToString();
			EngineHost.RegisterPrefab("Characters/" + name, () => Add<Animator>(name).gameObject);
		}
		EngineHost.RegisterPrefab("AudioData/AudioManagerConfig", AudioManagerConfig);
		EngineHost.RegisterPrefab("Services/QualitySettings", QualitySettings);
	}

	static partial void RegisterMinigames();
	static partial void RegisterChoosing();
	static partial void RegisterStore();

	// ---- building blocks ----

	public static GameObject Obj(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go;
	}

	public static T Add<T>(string name, GameObject parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// A label that shows a localization key's text.
	/// </summary>
	public static UILabel Label(string name, GameObject parent, string key = null)
	{
		UILabel label = Add<UILabel>(name, parent);
		if (key != null)
			label.gameObject.AddComponent<SellariaLocalize>().Key = key;
		return label;
	}

	/// <summary>
	/// The scene's UI root (UIManager) holding one window named after the scene, the object that the Host's send
	/// reaches; extra builds what else the scene's code finds by name.
	/// </summary>
	public static T Window<T>(string name, Action<GameObject> extra = null) where T : Component
	{
		GameObject root = Obj("UI Root");
		root.AddComponent<UIManager>();
		T window = Add<T>(name, root);
		if (extra != null)
			extra(root);
		return window;
	}

	// ---- boot and main menu ----

	static void DevSplash()
	{
		DevSplash splash = Obj("DevSplash").AddComponent<DevSplash>();
		splash.ELVOFENPromoterSponsor = PromoterAd("ELVOFENPromoterSponsor", splash.gameObject, ELVOFENPromoterBinding.AdType.Sponsor);
		splash.ELVOFENPromoterStartInterstitial = PromoterAd("ELVOFENPromoterStartInterstitial", splash.gameObject, ELVOFENPromoterBinding.AdType.Interstitial);
		SplashPanel(null);
	}

	/// <summary>
	/// A promoter ad of one type, under the object that shows it.
	/// </summary>
	static ELVOFENPromoterInterstitial PromoterAd(string name, GameObject owner, ELVOFENPromoterBinding.AdType type)
	{
		ELVOFENPromoterInterstitial ad = Add<ELVOFENPromoterInterstitial>(name, owner);
		ad.Type = type;
		return ad;
	}

	/// <summary>
	/// The splash panel that DevSplash and DownloadingScreen find by name, with its ImageLoader.
	/// </summary>
	static void SplashPanel(GameObject parent)
	{
		GameObject panel = Obj("SplashScreenPanel", parent);
		GameObject image = Obj("SplashImage", panel);
		image.AddComponent<UITexture>();
		image.AddComponent<ImageLoader>();
	}

	static void MainMenu()
	{
		MainMenu menu = Window<MainMenu>("MainMenu");
		menu.Characters = new List<MainMenu.CharacterType>();
		for (GameManager.Characters c = GameManager.Characters.Mike; c < GameManager.Characters.Count; c++)
		{
			MainMenu.CharacterType type = new MainMenu.CharacterType();
			type.Character = c;
			type.Animator = ((GameObject)Resources.Load("Characters/" + c)).GetComponent<Animator>();
			menu.Characters.Add(type);
		}
		menu.CharacterParent = Obj("CharacterParent", menu.gameObject).transform;
		menu.CyteraBanner = Add<UITexture>("CyteraBanner", menu.gameObject).gameObject.AddComponent<CyteraBanner>();
		Add<CyteraBannerButton>("CyteraBannerButton", menu.CyteraBanner.gameObject);
		menu.LittleCard = Add<LittleCard>("LittleCard", menu.gameObject);
		menu.LittleCard.CardSprite = Add<UISprite>("CardSprite", menu.LittleCard.gameObject);
		menu.ShopNewRibbon = Add<UISprite>("ShopNewRibbon", menu.gameObject).transform;
		menu.ScareCardNewRibbon = Add<UISprite>("ScareCardNewRibbon", menu.gameObject).transform;
		menu.inputBlocker = Obj("inputBlocker", menu.gameObject);
		menu.inputBlocker.SetActive(false);
	}

	// ---- settings and about ----

	static void Settings()
	{
		SettingsMenu menu = Window<SettingsMenu>("Settings", root => Obj("Button_Back", root));
		GameObject go = menu.gameObject;
		menu.SliderMusic = Add<UISlider>("SliderMusic", go);
		menu.SliderSound = Add<UISlider>("SliderSound", go);
		menu.SliderSubtitles = Add<UISlider>("SliderSubtitles", go);
		menu.SliderAccelerometerEnable = Add<UISlider>("SliderAccelerometerEnable", go);
		menu.SliderAccelerometerSensitivity = Add<UISlider>("SliderAccelerometerSensitivity", go);
		menu.SliderDownSoundPath = "SFX.UI.Slider.Down";
		menu.SliderUpSoundPath = "SFX.UI.Slider.Up";
		menu.SliderSlideSoundPath = "SFX.UI.Slider.Slide";
		GameObject facebookIn = Obj("FacebookLoggedIn", go);
		GameObject twitterIn = Obj("TwitterLoggedIn", go);
		// Signed out at first: the signed-in visuals start hidden.
		facebookIn.SetActive(false);
		twitterIn.SetActive(false);
		SetField(menu, "_facebookLoggedInButtonVisuals", facebookIn);
		SetField(menu, "_facebookLoggedOutButtonVisuals", Obj("FacebookLoggedOut", go));
		SetField(menu, "_twitterLoggedInButtonVisuals", twitterIn);
		SetField(menu, "_twitterLoggedOutButtonVisuals", Obj("TwitterLoggedOut", go));
		SettingsSwitches(menu);
	}

	static void About()
	{
		AboutMenu menu = Window<AboutMenu>("About", root => Obj("Button_Back", root));
		menu.createdWithUnityText = Label("VersionLabel", menu.gameObject, "About_CreatedWithUnity").GetComponent<SellariaLocalize>();
	}

	// ---- prefabs ----

	static GameObject FadingLoadingScreen(string name)
	{
		GameObject screen = Obj(name);
		screen.AddComponent<FadingLoadingScreen>();
		Obj("Fade", screen).AddComponent<MeshRenderer>();
		return screen;
	}

	static GameObject NGUILoadingScreen(string name)
	{
		GameObject screen = Obj(name);
		screen.AddComponent<NGUILoadingScreen>();
		Add<UITexture>("Background", screen);
		return screen;
	}

	static GameObject PopupDialog()
	{
		PopupMenu popup = Add<PopupMenu>("PopupDialog");
		GameObject go = popup.gameObject;
		SetField(popup, "_titleLabel", Label("Title", go).gameObject.AddComponent<SellariaLocalize>());
		SetField(popup, "_contentLabel", Label("Content", go).gameObject.AddComponent<SellariaLocalize>());
		GameObject two = Obj("TwoButtons", go);
		Add<UIButtonKeys>("ButtonYes", two);
		Add<UIButtonKeys>("ButtonNo", two);
		GameObject one = Obj("OneButton", go);
		Label("ButtonOk", one, "Popup_ButtonOk").gameObject.AddComponent<UIButtonKeys>();
		SetField(popup, "_twoButtonParent", two);
		SetField(popup, "_oneButtonParent", one);
		return go;
	}

	static GameObject QualitySettings()
	{
		QualityManager quality = Add<QualityManager>("QualitySettings");
		quality.Settings = new QualityManager.QualitySetting[0];
		quality.HighQualityAndroidDevices = new string[0];
		return quality.gameObject;
	}

	/// <summary>
	/// The audio tree: a group a child object; a sample an AudioDataSampleBehaviour on its group's object, whose
	/// AudioSource sits on an object named after the sample under the group's "Sources" child.
	/// </summary>
	static GameObject AudioManagerConfig()
	{
		GameObject root = Obj("AudioManagerConfig");
		root.AddComponent<AudioManagerData>();
		foreach (string path in AudioSamples)
		{
			// A music is a sample of its parent group ("Music.Menu.X" is the sample X of Music.Menu).
			string sampleName = path.Substring(path.LastIndexOf('.') + 1);
			string groupPath = path.StartsWith("Music") ? path.Substring(0, path.LastIndexOf('.')) : path;
			GameObject group = root;
			foreach (string part in groupPath.Split('.'))
			{
				Transform child = group.transform.Find(part);
				group = child != null ? child.gameObject : Obj(part, group);
			}
			Transform sources = group.transform.Find("Sources");
			AudioDataSampleBehaviour sample = group.AddComponent<AudioDataSampleBehaviour>();
			if (sources == null)
			{
				sources = Obj("Sources", group).transform;
				sources.gameObject.SetActive(false);
			}
			sample.AudioSourceRef = Add<AudioSource>(sampleName, sources.gameObject);
			// A blank clip: a minute for a music (a jingle: 3 s), a second for a sound; musics loop, and so do the
			// sounds that the code stops itself.
			bool jingle = path.EndsWith("_Jingle");
			sample.AudioSourceRef.clip = AudioClip.Create(sampleName, (path.StartsWith("Music") && !jingle ? 60 : jingle ? 3 : 1) * 22050, 1, 22050, false, false);
			sample.AudioSourceRef.loop = (path.StartsWith("Music") && !jingle) || Array.IndexOf(LoopingSounds, path) >= 0;
		}
		return root;
	}

	/// <summary>
	/// The sounds that the code plays by path: a music is a sample, any other sound a group of one sample.
	/// </summary>
	public static readonly string[] AudioSamples =
	{
		"Music.Menu.MU_MonsU_MainMenu", "Music.Menu.MU_WeldaRix_MainMenu", "Music.Game.ChaseArchie.MU_MonsU_ChaseArchie",
		"Music.Game.Toxicity.MU_MonsU_Toxicity", "Music.Game.Win.MU_MonsU_Victory_Jingle", "Music.Game.Lose.MU_MonsU_Fail_Jingle",
		"SFX.UI.GameManager.GotHim", "SFX.UI.Tally.HighScore", "SFX.UI.Tally.NumberFlip", "SFX.UI.Tally.StarPop",
		"SFX.UI.Tally.XPBar", "SFX.UI.Slider.Down", "SFX.UI.Slider.Up", "SFX.UI.Slider.Slide",
		"SFX.Game.Archie.RidingArchieScoreEffect", "SFX.Game.Voices.StartToxicity.VO_GVPL_08_Toxicity_Getset",
		"SFX.Game.Mike.VO.Select", "SFX.Game.Sulley.VO.Select", "SFX.Game.Squishie.VO.Select", "SFX.Game.Don.VO.Select",
	};

	static readonly string[] LoopingSounds = { "SFX.UI.Tally.NumberFlip", "SFX.UI.Tally.XPBar", "SFX.Game.Archie.RidingArchieScoreEffect" };

	/// <summary>
	/// Sets a serialized private field, as the inspector does.
	/// </summary>
	public static void SetField(object target, string field, object value)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			System.Reflection.FieldInfo info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
			if (info != null)
			{
				info.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}
}
