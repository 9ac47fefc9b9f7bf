// The two mini-games in the Host's table (written by the minigames helper): their scenes, their UI prefabs (HUD, pause menu,
// tally screen), one track generator per difficulty with its blocks (splines as points, models blank).
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	static partial void RegisterMinigames()
	{
		EngineHost.RegisterScene("ChaseArchie_GameplaySetup", ChaseArchieScene);
		EngineHost.RegisterScene("ToxicityChallenge_GameplaySetup", ToxicityScene);
		EngineHost.RegisterPrefab("UIWindow/CA_GameUI", () => MinigameUI("CA_GameUI", true));
		EngineHost.RegisterPrefab("UIWindow/TC_GameUI", () => MinigameUI("TC_GameUI", false));
		EngineHost.RegisterPrefab("Minigames/CA_MC", ChaseArchieHero);
		EngineHost.RegisterPrefab("Minigames/TC_MC", () => Add<ToxicityChallengeMC>("ToxicityChallengeMC").gameObject);
		EngineHost.RegisterPrefab("Minigames/TC_MCControl", () => Add<ToxicityChallengeMCControl>("TC_MCControl").gameObject);
		EngineHost.RegisterPrefab("Minigames/TC_MCController", () => Add<ToxicityChallengeMCController>("TC_MCController").gameObject);
		for (CollectableType type = 0; type < CollectableType.Count; type++)
		{
			CollectableType t = type;
			EngineHost.RegisterPrefab("Minigames/TC_Collectable_" + t, () => CollectablePrefab(t));
		}
		foreach (string prefix in new[] { "CA", "TC" })
		{
			string p = prefix;
			foreach (string zone in new[] { "Big", "Medium", "Small" })
			{
				string name = p + "_" + zone + "_Start01";
				EngineHost.RegisterPrefab("TrackGenerator/Blocks/" + name, () => TrackBlock(name, 40f).gameObject);
			}
			EngineHost.RegisterPrefab("TrackGenerator/Blocks/" + p + "_Block01", () => TrackRunBlock(p + "_Block01", p == "TC"));
			EngineHost.RegisterPrefab("TrackGenerator/Blocks/" + p + "_End01", () => TrackBlock(p + "_End01", 60f).gameObject);
		}
		for (int difficulty = 0; difficulty < GameManager.kNumDifficulty; difficulty++)
		{
			EngineHost.RegisterPrefab("TrackGenerator/CA_TrackGenerator" + difficulty, () => TrackGeneratorPrefab("CA", false));
			EngineHost.RegisterPrefab("TrackGenerator/TC_TrackGenerator" + difficulty, () => TrackGeneratorPrefab("TC", true));
		}
	}

	static void ChaseArchieScene()
	{
		Camera camera = Add<Camera>("Main Camera");
		camera.gameObject.AddComponent<P31.ThePit.ChaseArchieCameraManager>();
		TouchMarkers(camera);
		ChaseArchieGameManager manager = Add<ChaseArchieGameManager>("GameManager");
		P31.ThePit.Archie archie = Add<P31.ThePit.Archie>("Archie");
		SetField(manager, "_archie", archie);
		SetField(manager, "_MCPrefabs", new[] { (P31.ThePit.ChaseArchieMC)Resources.Load("Minigames/CA_MC", typeof(P31.ThePit.ChaseArchieMC)) });
	}

	/// <summary>
	/// The Chase Archie hero, whose sound bank (its voice's too) holds the sounds that its states play by name: each an AudioSource with a
	/// blank clip on a child named after it.
	/// </summary>
	static GameObject ChaseArchieHero()
	{
		P31.ThePit.ChaseArchieMC hero = Add<P31.ThePit.ChaseArchieMC>("ChaseArchieMC");
		SoundBank bank = hero.gameObject.AddComponent<SoundBank>();
		SetField(hero, "_soundBank", bank);
		SetField(hero, "_voSoundBank", bank);
		foreach (string sound in new[] { "Jump", "Impact", "Brake", "Ending", "Fall", "Tumble", "Ride", "Hurt" })
		{
			AudioSource source = Add<AudioSource>(sound, hero.gameObject);
			source.playOnAwake = false;
			source.clip = AudioClip.Create(sound, 22050, 1, 22050, false, false);
		}
		return hero.gameObject;
	}

	static void ToxicityScene()
	{
		Add<Camera>("Main Camera").gameObject.AddComponent<ToxicityChallengeCamera>();
		GameObject go = Obj("GameManager");
		go.AddComponent<TCPatterns>();
		ToxicityChallengeGameManager manager = go.AddComponent<ToxicityChallengeGameManager>();
		ToxicityChallengeMC hero = (ToxicityChallengeMC)Resources.Load("Minigames/TC_MC", typeof(ToxicityChallengeMC));
		SetField(manager, "_MCPrefabs", new ToxicityChallengeMC[] { hero, hero, hero, hero });
		SetField(manager, "_MCControlPrefab", Resources.Load("Minigames/TC_MCControl", typeof(ToxicityChallengeMCControl)));
		SetField(manager, "_MCControllerPrefab", Resources.Load("Minigames/TC_MCController", typeof(ToxicityChallengeMCController)));
		SetField(manager, "_startLane", ToxicityChallengeMCController.eLanes.ke_Lane2);
		SetField(manager, "_toxicityChallengeCamera", Object.FindObjectOfType(typeof(ToxicityChallengeCamera)));
		// The tutorial's screens (difficulty 0), in the order of the track progress that opens them.
		// The screens start hidden; each shows itself when the run reaches its progress.
		TC_TutorialManager tutorial = Add<TC_TutorialManager>("TutorialManager");
		List<GenericTutorialScreen> screens = new List<GenericTutorialScreen>();
		screens.Add(TutorialScreenStep(tutorial.gameObject, "Tutorial_Swipe", 0.1f, new[] { TC_GameFlowCommand.StartTutorial, TC_GameFlowCommand.LockInput }, new[] { TC_GameFlowCommand.SwipeLeft, TC_GameFlowCommand.UnlockInput }));
		screens.Add(TutorialScreenStep(tutorial.gameObject, "Tutorial_Jump", 0.3f, new[] { TC_GameFlowCommand.LockInput }, new[] { TC_GameFlowCommand.SwipeUp, TC_GameFlowCommand.UnlockInput }));
		screens.Add(TutorialScreenStep(tutorial.gameObject, "Tutorial_Timer", 0.5f, new[] { TC_GameFlowCommand.ShowTimer, TC_GameFlowCommand.ShowUrchinGauge }, new[] { TC_GameFlowCommand.HideTimer, TC_GameFlowCommand.HideUrchinGauge }));
		screens.Add(TutorialScreenStep(tutorial.gameObject, "Tutorial_End", 0.9f, new[] { TC_GameFlowCommand.TutorialComplete }, new TC_GameFlowCommand[0], new[] { TC_GameFlowCommand.ConfirmTutorialExit }));
		SetField(tutorial, "_screens", screens);
	}

	static TC_TutorialScreen TutorialScreenStep(GameObject parent, string name, float progress, TC_GameFlowCommand[] enter, TC_GameFlowCommand[] unpause, TC_GameFlowCommand[] exit = null)
	{
		TC_TutorialScreen screen = Add<TC_TutorialScreen>(name, parent);
		screen.gameObject.SetActive(false);
		Label("Text", screen.gameObject, name);
		SetField(screen, "_triggerProgress", progress);
		SetField(screen, "_tutorialCommandsEnter", new List<TC_GameFlowCommand>(enter));
		SetField(screen, "_tutorialCommandsOnUnpause", new List<TC_GameFlowCommand>(unpause));
		SetField(screen, "_tutorialCommandsExit", new List<TC_GameFlowCommand>(exit ?? new TC_GameFlowCommand[0]));
		return screen;
	}

	/// <summary>
	/// A mini-game's UI: GameUIManager at the root, the HUD (open), the pause menu and the tally screen (closed).
	/// </summary>
	static GameObject MinigameUI(string name, bool chaseArchie)
	{
		GameObject root = Obj(name);
		root.AddComponent<GameUIManager>();
		UIWindow hud = chaseArchie ? (UIWindow)Add<CA_GameHUD>("HUD", root) : Add<TC_GameHUD>("HUD", root);
		GameObject[] indicators = new GameObject[(int)PowerupType.Count];
		for (int i = 0; i < indicators.Length; i++)
			indicators[i] = Obj("PowerUp_" + (PowerupType)i, hud.gameObject);
		SetField(hud, "_PowerUpIndicators", indicators);
		Add<PauseMenu>("PauseMenu", root).gameObject.SetActive(false);
		TallyScreenWindow(root).SetActive(false);
		return root;
	}

	static GameObject TallyScreenWindow(GameObject parent)
	{
		CA_TallyScreen tally = Add<CA_TallyScreen>("TallyScreen", parent);
		GameObject go = tally.gameObject;
		List<UISprite> stars = new List<UISprite>(), grayed = new List<UISprite>();
		List<UITweener> tweens = new List<UITweener>();
		List<ParticleSystem> particles = new List<ParticleSystem>();
		for (int i = 0; i < 3; i++)
		{
			stars.Add(Add<UISprite>("Star" + i, go));
			grayed.Add(Add<UISprite>("StarGrayed" + i, go));
			tweens.Add(stars[i].gameObject.AddComponent<TweenColor>());
			particles.Add(Add<ParticleSystem>("StarParticle" + i, go));
		}
		SetField(tally, "_stars", stars);
		SetField(tally, "_starsGrayed", grayed);
		SetField(tally, "_starsTweener", tweens);
		SetField(tally, "_starsParticle", particles);
		List<UILabel> unlockLabels = new List<UILabel>();
		List<UISprite> unlockIcons = new List<UISprite>();
		for (int i = 0; i < 3; i++)
		{
			unlockLabels.Add(Label("UnlockText" + i, go));
			unlockIcons.Add(Add<UISprite>("UnlockIcon" + i, go));
		}
		SetField(tally, "_unlockTextLabels", unlockLabels);
		SetField(tally, "_unlockIconSprites", unlockIcons);
		// The scare card won: its texture (where it comes to rest) and the point it slides in from.
		SetField(tally, "_scareCardUITexture", Add<UITexture>("ScareCard", go));
		Transform cardStart = Obj("ScareCardStart", go).transform;
		cardStart.localPosition = new Vector3(800f, 0f, 0f);
		SetField(tally, "_scareCardGotoTransform", cardStart);
		// Buttons with their key navigation (the tally links them through UIButtonKeys).
		SetField(tally, "_nextLevelButton", TallyButton("Button_PlayNext", go).gameObject);
		SetField(tally, "_flipToLevelUpButton", TallyButton("Button_FlipToLevelUp", go));
		SetField(tally, "_flipToScoreCounting", TallyButton("Button_FlipToScoreCounting", go).gameObject);
		SetField(tally, "_flipToLevel", TallyButton("Button_FlipToLevel", go).gameObject);
		SetField(tally, "_replayButton", TallyButton("Button_Restart", go));
		SetField(tally, "_shareButton", TallyButton("Button_Share", go));
		SetField(tally, "_nextButton", TallyButton("Button_Next", go));
		SetField(tally, "_homeIcon", TallyButton("Button_Home", go).gameObject);
		SetField(tally, "_levelSelectIcon", TallyButton("Button_LevelSelection", go).gameObject);
		// The end-game ads: the promoter's interstitial and Burstly's post-game zone.
		SetField(tally, "_elvofenPromoterPostGameInterstitial", PromoterAd("ELVOFENPromoterPostGameInterstitial", go, ELVOFENPromoterBinding.AdType.Interstitial));
		BurstlyInterstitial burstly = Add<BurstlyInterstitial>("BurstlyPostGameInterstitial", go);
		burstly.Zone = BurstlyIds.ZoneIdTypes.PostGame;
		SetField(tally, "_burstlyPostGameInterstitial", burstly);
		return go;
	}

	/// <summary>
	/// A level's track generator: a start block per zone, a run block and an end block, with Chase Archie's spline
	/// (eTarget) and the Toxicity middle lane (eToxicityChallengeLane_03), in three zones.
	/// </summary>
	static GameObject TrackGeneratorPrefab(string prefix, bool toxicity)
	{
		GameObject go = Obj(prefix + "_TrackGenerator");
		TrackGenerator generator = go.AddComponent<TrackGenerator>();
		foreach (string zone in new[] { "Big", "Medium", "Small" })
			generator.StartPathComponentPrefabs.Add(TrackBlockPrefab(prefix + "_" + zone + "_Start01"));
		generator.PathComponentPrefabs.Add(TrackBlockPrefab(prefix + "_Block01"));
		generator.EndPathComponentPrefabs.Add(TrackBlockPrefab(prefix + "_End01"));
		generator.EnvironnementIndexes.AddRange(new[] { 1, 2, 3 });
		if (toxicity)
		{
			TrackGeneratorData_TC data = go.AddComponent<TrackGeneratorData_TC>();
			data.EnvironementProperties = new[] { new TrackGeneratorData_TC.ZoneData { Name = "Big" }, new TrackGeneratorData_TC.ZoneData { Name = "Medium" }, new TrackGeneratorData_TC.ZoneData { Name = "Small" } };
		}
		return go;
	}

	static UIButton TallyButton(string name, GameObject parent)
	{
		UIButton button = Add<UIButton>(name, parent);
		button.gameObject.AddComponent<UIButtonKeys>();
		return button;
	}

	static void TriggerAt(GameObject go, Vector3 localPosition)
	{
		go.transform.localPosition = localPosition;
		go.AddComponent<BoxCollider>().isTrigger = true;
	}

	static PathComponent TrackBlockPrefab(string name)
	{
		return (PathComponent)Resources.Load("TrackGenerator/Blocks/" + name, typeof(PathComponent));
	}

	/// <summary>
	/// A run block with coins in the middle, an obstacle on the left at 30 and a collectable spawner on the right at
	/// 10 (a boost or a scare card, as the game manager decides); for Toxicity the obstacle is an urchin, with a
	/// magnet power-up in the middle at 35; for Chase Archie a high obstacle (cleared by a slide) stands on the right
	/// at 25.
	/// </summary>
	static GameObject TrackRunBlock(string name, bool toxicity)
	{
		PathComponent run = TrackBlock(name, 40f);
		Collectable coin = Add<Collectable>("Coins", run.gameObject);
		coin.CoinCount = 5;
		TriggerAt(coin.gameObject, new Vector3(0f, 1f, 20f));
		GameObject obstacle = toxicity ? Add<Urchin>("Urchin", run.gameObject).gameObject : Add<Obstacle>("Obstacle", run.gameObject).gameObject;
		TriggerAt(obstacle, new Vector3(toxicity ? -2f : -1.5f, 0.5f, 30f));
		if (toxicity)
		{
			TriggerAt(Add<Collectable>("Magnet", run.gameObject).gameObject, new Vector3(0f, 1f, 35f));
		}
		else
		{
			Obstacle high = Add<Obstacle>("HighObstacle", run.gameObject);
			high.IsLow = false;
			high.IsHigh = true;
			TriggerAt(high.gameObject, new Vector3(1.5f, 1.5f, 25f));
		}
		MultiCollectableSpawner spawner = Add<MultiCollectableSpawner>("CollectableSpawner", run.gameObject);
		spawner.transform.localPosition = new Vector3(toxicity ? 2f : 1.5f, 1f, 10f);
		List<CollectableType> types = new List<CollectableType>();
		List<Collectable> prefabs = new List<Collectable>();
		for (CollectableType type = 0; type < CollectableType.Count; type++)
		{
			types.Add(type);
			prefabs.Add((Collectable)Resources.Load("Minigames/TC_Collectable_" + type, typeof(Collectable)));
		}
		SetField(spawner, "_collectableTypes", types);
		SetField(spawner, "_collectablePrefabs", prefabs);
		spawner.Prefab = prefabs[0];
		return run.gameObject;
	}

	/// <summary>
	/// A collectable of one type, to be spawned by a MultiCollectableSpawner (at the spawner's place).
	/// </summary>
	static GameObject CollectablePrefab(CollectableType type)
	{
		Collectable collectable = Add<Collectable>("Collectable_" + type);
		collectable.Type = type;
		TriggerAt(collectable.gameObject, Vector3.zero);
		return collectable.gameObject;
	}

	static PathComponent TrackBlock(string name, float length)
	{
		PathComponent block = Add<PathComponent>(name);
		foreach (SplineType type in new[] { SplineType.eTarget, SplineType.eToxicityChallengeLane_03 })
		{
			SplineData spline = new SplineData();
			spline.Type = type;
			spline.nodeList.Add(Vector3.zero);
			spline.nodeList.Add(new Vector3(0f, 0f, length));
			block.Splines.Add(spline);
		}
		return block;
	}
}
