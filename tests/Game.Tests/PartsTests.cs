/*
 * Exercises the game's building blocks: touch classification through the InputController, the
 * runner state machine, object pools and spawners, the track generator, the 2D array, list
 * extensions, maths and physics helpers, and small UI widgets. Finger is the shared input helper.
 * It begins a touch, reads the TouchInfo the InputController assigned a frame later, moves the
 * touch linearly, lifts it, and returns that same TouchInfo so its flags can be read once it has
 * ended. Many tests build objects by hand: they add components to inactive GameObjects and set
 * private fields through SceneTable.SetField before activating them, so anything the components do
 * when enabled sees the fields already filled. The grid, list and launch tests start no scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ListExtension;
using P31.ThePit;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs I1-I7 and the track: touch input, the state machine, pools and spawners, the track, the 2D grid, the list
/// tools, the maths and physics helpers, the debug menu and the small widgets.
/// </summary>
public class PartsTests : Run
{
	/// <summary>
	/// One finger from a point to another over some frames, then lifted; its TouchInfo on the frame it ends.
	/// </summary>
	static TouchInfo Finger(Vector2 from, Vector2 to, int frames)
	{
		// The run takes frames + 2 frames in all. Lerp with i / frames makes the last move land
		// exactly on the end point, and with frames = 1 there is a single jump to it.
		EngineHost.TouchBegin(from);
		Commands.Frames(1);
		// The touch just begun is the last one assigned, read after the frame in which it
		// registered.
		TouchInfo touch = InputController.GetInstance().AssignedTouches.Last().GetTouchInfo();
		for (int i = 1; i <= frames; i++)
		{
			EngineHost.TouchMove(Vector2.Lerp(from, to, (float)i / frames));
			Commands.Frames(1);
		}
		EngineHost.TouchEnd(to);
		Commands.Frames(1);
		return touch;
	}

	// ---- I1 touch input ----

	[Fact]
	public void TapInARunIsSeenPressedThenTappedUnderItsMarker()
	{
		Start("ChaseArchie_GameplaySetup");
		Do("wait 8");
		Assert.True(ChaseArchieGameManager.Instance.IsRunning);
		// The marker's emitter is on while the finger is down and off once the touch is gone.
		ParticleEmitter marker = GameObject.Find("TouchMarker0").GetComponent<ParticleEmitter>();
		EngineHost.TouchBegin(new Vector2(100, 100));
		Commands.Frames(1);
		TouchInfo touch = InputController.GetInstance().AssignedTouches[0].GetTouchInfo();
		Assert.True(touch.IsPressed());
		// The touch reads pressed on its first frame and idle on its second, while still held.
		Commands.Frames(1);
		Assert.True(touch.IsIdle());
		Assert.True(marker.emit);
		EngineHost.TouchEnd(new Vector2(100, 100));
		Commands.Frames(1);
		Assert.True(touch.IsTapped() && touch.IsClicked());
		// A tenth of a second after the release, the touch no longer exists and the assigned list
		// is empty.
		Do("wait 0.1");
		Assert.False(touch.Exists());
		Assert.Empty(InputController.GetInstance().AssignedTouches);
		Assert.False(marker.emit);
	}

	[Fact]
	public void TapSwipeAndHoldAreToldByDistanceAndTimeAndATapReachesTheControlUnderIt()
	{
		Start("About");
		ToggleButton button = new GameObject("Toggle").AddComponent<ToggleButton>();
		// The toggle needs its value component wired before the tap, which must switch it to On.
		button.mo_ToggleableValue = button.gameObject.AddComponent<ToggleableValue>();
		Do("wait 0.1");

		// Three pixels in one frame is still a tap and a click, not a swipe.
		TouchInfo tap = Finger(new Vector2(400, 300), new Vector2(403, 300), 1);
		Assert.True(tap.IsTapped() && tap.IsClicked() && !tap.WasSwiped());
		Do("wait 0.1");
		Assert.Equal("On", button.mo_ToggleableValue.GetCurrentToggleStateName());

		// 600 pixels over 5 frames is a swipe, not a click, with a direction whose x is above 0.9.
		// The 400-pixel upward move gives a y above 0.9.
		TouchInfo right = Finger(new Vector2(300, 360), new Vector2(900, 360), 5);
		Assert.True(right.WasSwiped() && !right.IsClicked());
		Assert.True(right.GetSwipeDirection().x > 0.9f);
		TouchInfo up = Finger(new Vector2(640, 200), new Vector2(640, 600), 5);
		Assert.True(up.GetSwipeDirection().y > 0.9f);

		// 20 pixels in two seconds: too slow to move, so held, and its release is no tap.
		TouchInfo slow = Finger(new Vector2(300, 360), new Vector2(320, 360), 60);
		Assert.True(slow.IsReleased() && slow.WasHeld());
		Assert.False(slow.IsTapped() || slow.WasSwiped());

		// A second finger's tap, the first held elsewhere, starts where it lands: a tap, no swipe.
		EngineHost.TouchBegin(new Vector2(100, 100));
		Commands.Frames(1);
		// The second finger uses touch index 1, and the first is never lifted.
		EngineHost.TouchBegin(new Vector2(900, 500), 1);
		Commands.Frames(1);
		TouchInfo second = InputController.GetInstance().AssignedTouches.Last().GetTouchInfo();
		EngineHost.TouchEnd(new Vector2(900, 500), 1);
		Commands.Frames(1);
		Assert.True(second.IsClicked() && second.GetStartPosition() == new Vector2(900, 500));
	}

	// ---- I2 state machine ----

	[Fact]
	public void RunnerStartsIdleRunsThenJumpsOnASwipeButNotAgainInTheAirNorWhilePaused()
	{
		// One second in, the runner is in Idle, checked by state name. At 8.5 s it is in Run.
		Start("ChaseArchie_GameplaySetup");
		Do("wait 1");
		ChaseArchieMCControl hero = (ChaseArchieMCControl)UnityEngine.Object.FindObjectOfType(typeof(ChaseArchieMCControl));
		Assert.Equal("ChaseArchieMCState_Idle", hero.GetCurrentState().GetStateName());
		Do("wait 7.5");
		Assert.IsType<ChaseArchieMCState_Run>(hero.GetCurrentState());

		// A swipe while paused leaves the runner in Run.
		GameFlowManager.SetPause(true);
		Do("swipe 640 200 640 600");
		Assert.IsType<ChaseArchieMCState_Run>(hero.GetCurrentState());
		GameFlowManager.SetPause(false);

		Do("swipe 640 200 640 600");
		Assert.IsType<ChaseArchieMCState_Jump>(hero.GetCurrentState());
		// The jump's mask leaves out the jump bit: a second swipe in the air does not enter it again.
		Do("swipe 640 200 640 600");
		Assert.IsType<ChaseArchieMCState_Jump>(hero.GetCurrentState());
		// GetLastState gives the state left for the jump, so the ignored second swipe did not
		// replace it.
		Assert.IsType<ChaseArchieMCState_Run>(hero.GetLastState());
		Do("wait 2");
		Assert.IsType<ChaseArchieMCState_Run>(hero.GetCurrentState());
	}

	// ---- I3 pools and spawners ----

	[Fact]
	public void SpawnersShareOnePoolThatGivesBackWhatWasReturned()
	{
		Start("About");
		// Both spawners share one prefab, so they draw from the same pool.
		SimpleObjectSpawnable coin = new GameObject("Coin").AddComponent<SimpleObjectSpawnable>();
		SimpleObjectSpawner first = new GameObject("First").AddComponent<SimpleObjectSpawner>();
		SimpleObjectSpawner second = new GameObject("Second").AddComponent<SimpleObjectSpawner>();
		first.Prefab = coin;
		second.Prefab = coin;

		// Preload leaves one instance as the first spawner's child. DisableSpawner deactivates and
		// detaches it.
		first.Preload();
		Transform spawned = first.transform.GetChild(0);
		first.DisableSpawner();
		Assert.False(spawned.gameObject.activeSelf);
		Assert.Equal(0, first.transform.GetChildCount());
		// The second spawner gets that same instance back, active again. The first spawner then
		// needs a different one, because that instance is in use.
		second.Reinit();
		Assert.Same(spawned, second.transform.GetChild(0));
		Assert.True(spawned.gameObject.activeSelf);
		first.Reinit();
		Assert.NotSame(spawned, first.transform.GetChild(0));
	}

	[Fact]
	public void GameObjectPoolPreloadsThenReusesBeforeMakingNew()
	{
		Start("About");
		GameObject prefab = new GameObject("Crate");
		GameObject holder = new GameObject("PrefabData");
		// The holder stays inactive until the prefab list and preloadCount are set, so its
		// enabling code preloads 2 copies.
		holder.SetActive(false);
		PrefabData data = holder.AddComponent<PrefabData>();
		SceneTable.SetField(data, "mto_PrefabList", new[] { prefab });
		data.preloadCount = 2;
		holder.SetActive(true);
		// The unused set is copied, so later spawns cannot change this snapshot.
		List<GameObject> preloaded = new List<GameObject>(GameObjectPool.Instance.mdo_UnusedByPrefab[prefab]);
		Assert.Equal(2, preloaded.Count);
		Assert.All(preloaded, go => Assert.False(go.activeSelf));

		// Asking for 3 gives the 2 preloaded copies plus 1 new one.
		List<GameObject> first = GameObjectPool.Instance.Spawn(prefab, 3);
		Assert.Equal(3, first.Count);
		Assert.Equal(2, first.Count(preloaded.Contains));
		// A second Unspawn of the same object returns false. The next spawn hands the returned
		// object out first, activated.
		Assert.True(GameObjectPool.Instance.Unspawn(first[0]));
		Assert.False(GameObjectPool.Instance.Unspawn(first[0]));
		Assert.Same(first[0], GameObjectPool.Instance.Spawn(prefab, 1)[0]);
		Assert.True(first[0].activeSelf);
	}

	[Fact]
	public void CollectableSpawnerHoldsWhatTheGameManagerPicksOrNothing()
	{
		// Set before Start, so the Toxicity scene loads at difficulty 1.
		GameManager.SelectedDifficulty = 1;
		Start("ToxicityChallenge_GameplaySetup");
		GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)PowerupType.Magnet] = 0;
		// The boosts' 15 s cooldown runs from the start of the run; the magnet that the hero runs with from 14 s keeps
		// the track's own spawners from dealing until it is stopped here.
		Do("wait 24");
		((ToxicityChallengeMC)UnityEngine.Object.FindObjectOfType(typeof(ToxicityChallengeMC))).CachedCollector.EndPowerup(PowerupType.Magnet);
		Collectable card = new GameObject("Card").AddComponent<Collectable>();
		card.Type = CollectableType.ScareCard;
		Collectable magnet = new GameObject("Magnet").AddComponent<Collectable>();
		MultiCollectableSpawner[] spawners = new MultiCollectableSpawner[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject go = new GameObject("Spawner" + i);
			// Each spawner is built while inactive, with parallel lists of types and prefabs
			// (magnet first, card second), then activated and reinitialised.
			go.SetActive(false);
			spawners[i] = go.AddComponent<MultiCollectableSpawner>();
			SceneTable.SetField(spawners[i], "_collectableTypes", new List<CollectableType> { CollectableType.Magnet, CollectableType.ScareCard });
			SceneTable.SetField(spawners[i], "_collectablePrefabs", new List<Collectable> { magnet, card });
			go.SetActive(true);
			spawners[i].Reinit();
		}
		// The first spawner holds the prefab of the type that the manager picked (the first card), the second
		// nothing, as the manager declines during the cooldown that the pick restarted.
		Assert.Equal(CollectableType.ScareCard, spawners[0].GetComponentInChildren<Collectable>().Type);
		Assert.Null(spawners[1].GetComponentInChildren<Collectable>());
	}

	// ---- the track ----

	[Fact]
	public void RunnerCrossesBlocksWhileTheTrackKeepsSevenAndEndsWithTheEndBlock()
	{
		GameManager.SelectedDifficulty = 1;
		Start("ToxicityChallenge_GameplaySetup");
		Do("wait 9");
		TrackGenerator track = ManagerSingleton<TrackGenerator>.Instance;
		ToxicityChallengeMC hero = (ToxicityChallengeMC)UnityEngine.Object.FindObjectOfType(typeof(ToxicityChallengeMC));
		// At 9 s the hero follows the first path element. Four seconds later it follows the next
		// one, and is past that element's origin along z.
		PathComponent first = track.PathElementsObjects[0];
		Assert.Same(first, hero.SplineFollowerData.GetPath());
		Do("wait 4");
		Assert.Same(first.NextPathComponent, hero.SplineFollowerData.GetPath());
		Assert.True(hero.transform.position.z > first.NextPathComponent.transform.position.z);
		// For 22 seconds the generator always holds 7 elements, dropping one as it adds one. It
		// then reports itself finished, with a single end block as its last element.
		for (int i = 0; i < 22; i++)
		{
			Do("wait 1");
			Assert.Equal(7, track.PathElementsObjects.Count);
		}
		Assert.True(track.IsFinished());
		Assert.Equal("TC_End01(Clone)", track.PathElementsObjects.Last().name);
		Assert.Equal(1, track.PathElementsObjects.Count(p => p.name.StartsWith("TC_End01")));
	}

	// ---- I4 grid ----

	[Fact]
	public void GridKeepsTheOverlappingCellsThroughAShrinkAndAGrowAndRefusesOutOfRange()
	{
		MyArray2DClassExample holder = new GameObject("Grid").AddComponent<MyArray2DClassExample>();
		Array2DFloat grid = holder.GetSerializableArray2D(0);
		// Each cell holds 10·i + j, so cell [2,1] holds 21.
		grid.UpdateArray(3, 2);
		for (int i = 0; i < 3; i++)
			for (int j = 0; j < 2; j++)
				grid[i, j] = 10 * i + j;
		// Shrinking to 2×2 drops row 2. Growing to 3×3 brings it back as zeros and adds column 2
		// as zeros, while [1,1] keeps 11.
		grid.UpdateArray(2, 2);
		grid.UpdateArray(3, 3);
		Assert.Equal(new float[] { 0, 1, 10, 11, 0, 0, 0 }, new[] { grid[0, 0], grid[0, 1], grid[1, 0], grid[1, 1], grid[2, 0], grid[2, 1], grid[0, 2] });
		// Indices past the size throw IndexOutOfRangeException, on read and on write.
		Assert.Throws<IndexOutOfRangeException>(() => grid[3, 0]);
		Assert.Throws<IndexOutOfRangeException>(() => grid[0, 3] = 1);

		// Only index 0 gets a title, so HasVerticalTitle(1) is false.
		grid.AddVerticalTitle("row");
		grid.AddHorizontalTitle("column");
		Assert.Equal("row", grid.GetVerticalTitle(0));
		Assert.Equal("column", grid.GetHorizontalTitle(0));
		Assert.False(grid.HasVerticalTitle(1));
	}

	// ---- I5 list tools ----

	[Fact]
	public void RandomPicksComeFromTheirInputsAndEmptyInputsGiveDefault()
	{
		Dictionary<string, int> dict = new Dictionary<string, int> { { "a", 1 }, { "b", 2 }, { "c", 3 } };
		List<int> list = new List<int> { 4, 5, 6 };
		// Twenty draws lower the chance that a wrong pick goes unnoticed. Every draw must come
		// from its input.
		for (int i = 0; i < 20; i++)
		{
			Assert.Contains(dict.RandomKey(), dict.Keys);
			Assert.Contains(dict.RandomValues(), dict.Values);
			Assert.Contains(list.RandomElement(), list);
		}
		// An empty dictionary gives a null key. A null dictionary and an empty list both give 0,
		// the int default.
		Assert.Null(new Dictionary<string, int>().RandomKey());
		Assert.Equal(0, ((Dictionary<string, int>)null).RandomValues());
		Assert.Equal(0, new List<int>().RandomElement());
		// AddRange takes a value and a count: 7 twice, and 8 zero times.
		list.AddRange(7, 2);
		list.AddRange(8, 0);
		Assert.Equal(new[] { 4, 5, 6, 7, 7 }, list);
	}

	[Fact]
	public void TwoWayIteratorRunsForwardOrBackFromItsOffset()
	{
		List<int> list = new List<int> { 1, 2, 3, 4, 5 };
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.GetFast2WayIterator(false));
		Assert.Equal(new[] { 5, 4, 3, 2, 1 }, list.GetFast2WayIterator(true));
		// Forward from offset 2 starts at the third item. Backward, offset 1 skips the last item
		// and starts at 4.
		Assert.Equal(new[] { 3, 4, 5 }, list.GetFast2WayIterator(2, false));
		Assert.Equal(new[] { 4, 3, 2, 1 }, list.GetFast2WayIterator(1, true));
		Assert.Empty(new List<int>().GetFast2WayIterator(true));
	}

	// ---- I6 maths, physics and object tools ----

	[Fact]
	public void LaunchSpeedReachesItsHeightAboveTheTargetAndLandsOnIt()
	{
		// Start height 2, target at (20, 0, 10), peak 5 and gravity 10. The check integrates
		// exactly in steps of 0.0005 s until the body is falling and no higher than the target.
		Vector3 start = new Vector3(0, 2, 0), target = new Vector3(20, 0, 10);
		Vector3 velocity = PhysicsTools.GetLaunchSpeed(start, target, 5f, 10f);
		Vector3 position = start;
		float top = start.y, dt = 0.0005f;
		while (velocity.y > 0 || position.y > target.y)
		{
			position += velocity * dt + 0.5f * dt * dt * Vector3.down * 10f;
			velocity += Vector3.down * 10f * dt;
			top = Mathf.Max(top, position.y);
		}
		Assert.Equal(5f, top, 2);
		Assert.True((position - target).magnitude < 0.05f);
		// With both masses 1, velocities (0, 1) and (0, -2) and a last argument of 0, the
		// magnitude must be 1 to four decimals.
		Assert.Equal(1f, PhysicsTools.GetImpulseMagnitude(1, 1, new Vector2(0, 1), new Vector2(0, -2), 0), 4);
	}

	[Fact]
	public void StepHelpersReachTheirTargetAndStop()
	{
		float value = 0;
		// 0.3, back to 0.3 again, 0.6 and so on cannot reach 1 in four calls. The -0.3 step must
		// therefore still move toward the target: 0.3, 0.6, 0.9, then 1 clamped, which returns
		// true.
		Assert.False(MathTools.GoToValue(ref value, 1f, 0.3f));
		Assert.False(MathTools.GoToValue(ref value, 1f, -0.3f));
		Assert.False(MathTools.GoToValue(ref value, 1f, 0.3f));
		Assert.True(MathTools.GoToValue(ref value, 1f, 0.3f));
		Assert.Equal(1f, value);
		Color color = Color.black;
		int calls = 0;
		// Six false calls fit a step of 0.25 along the straight line from black to white, whose
		// length is √3 ≈ 1.73, so the seventh call arrives.
		while (!MathTools.GoToValue(ref color, Color.white, 0.25f) && calls < 100)
			calls++;
		Assert.Equal(6, calls);
		Assert.Equal(Color.white, color);

		Start("About");
		Sellaria_GameObject mover = new GameObject("Mover").AddComponent<Sellaria_GameObject>();
		Vector3 goal = new Vector3(3, 0, 4);
		int steps = 0;
		// At most 100 steps at speed 50 with a tolerance of 0.01. The mover must end within 0.01
		// of (3, 0, 4) and face along (0.6, 0, 0.8).
		while (!PhysicsTools.FixedMoveToMoveTarget(mover, goal, 50f, 0.01f) && steps < 100)
			steps++;
		Assert.True((mover.GetPosition() - goal).magnitude <= 0.01f);
		Assert.True((mover.transform.forward - goal.normalized).magnitude < 1e-4f);
		Rigidbody body = mover.gameObject.AddComponent<Rigidbody>();
		// The Rigidbody form sets a velocity instead: from (3, 0, 4) toward (3, 0, 14) at speed 5
		// gives (0, 0, 5).
		PhysicsTools.FixedMoveToMoveTarget(mover, body, new Vector3(3, 0, 14), 5f, 0.01f);
		Assert.True((body.velocity - new Vector3(0, 0, 5)).magnitude < 0.01f);

		// 6 & 2 shares bit 1, while 4 & 2 shares none. 7 holds every bit of 5, while 4 lacks bit
		// 0.
		Assert.True(EnumTools.MaskOverlap(6, 2) && !EnumTools.MaskOverlap(4, 2));
		Assert.True(EnumTools.TestMask(7, 5) && !EnumTools.TestMask(4, 5));
	}

	[Fact]
	public void ObjectToolsInstanceResourcesFindComponentsAndKeepPrefabs()
	{
		Start("About");
		// A loaded resource is instantiated with Unity's "(Clone)" suffix, and a missing path
		// gives null. The path helper strips "Assets/Resources/" and the extension.
		Assert.Equal("Mike(Clone)", GameObjectTools.InstanciateFromRessource<Animator>("Characters/Mike").name);
		Assert.Null(GameObjectTools.InstanciateFromRessource<Animator>("Characters/Nobody"));
		Assert.Equal("UI/Panel", GameObjectTools.GetResourcesPath("Assets/Resources/UI/Panel.prefab"));

		GameObject root = new GameObject("Root");
		GameObject off = SceneTable.Add<UILabel>("Off", root).gameObject;
		SceneTable.Add<UILabel>("Under", off);
		SceneTable.Add<UILabel>("On", root);
		off.SetActive(false);
		// The default call also counts the labels under the inactive child, giving 3. The two
		// flags set to true leave only the active label. With false, only the direct children are
		// returned.
		Assert.Equal(3, GameObjectTools.GetAllComponentsInChildren<UILabel>(root.transform).Count);
		Assert.Equal("On", GameObjectTools.GetAllComponentsInChildren<UILabel>(root.transform, true, true).Single().name);
		Assert.Equal(new[] { "Off", "On" }, GameObjectTools.GetAllComponentsInChildren<UILabel>(root.transform, false).Select(l => l.name));

		UnityEngine.Object prefab = PrefabHelper.GetPrefab("Characters/Mike");
		Assert.Same(prefab, PrefabHelper.GetPrefab("Characters/Mike"));
		// The prefab is cached, so both lookups return one object. After it is destroyed, Unity's
		// overloaded == reports it as null.
		PrefabHelper.DestroyPrefab(prefab);
		Assert.True(prefab == null);

		SpeedParameterComponent speed = new GameObject("Speed").AddComponent<SpeedParameterComponent>();
		SpeedParameterComponent slow = new GameObject("Slow").AddComponent<SpeedParameterComponent>();
		SpeedParameterComponent fast = new GameObject("Fast").AddComponent<SpeedParameterComponent>();
		SceneTable.SetField(speed, "_infos", new SpeedParameterInfo());
		SceneTable.SetField(slow, "_infos", new SpeedParameterInfo(0f, 2f, 10f));
		SceneTable.SetField(fast, "_infos", new SpeedParameterInfo(1f, 4f, 20f));
		// Halfway between (0, 2, 10) and (1, 4, 20) gives (0.5, 3, 15). At 10 that is 0.5·100 +
		// 3·10 + 15 = 95.
		speed.LerpSpeed(slow, fast, 0.5f);
		Assert.Equal(0.5f * 100 + 3 * 10 + 15, speed.ComputeSpeed(10));
	}

	// ---- I7 debug menu and widgets ----

	[Fact]
	public void DebugMenuMovesThePlayerLevelThroughTheSave()
	{
		Start("LevelSelection");
		// The flag is reset in finally, so it does not outlive this test even when an assert
		// throws.
		BuildConfig_Data.Instance.LevelSelectDebugMenu = true;
		try
		{
			Do("wait 1\nsend LevelSelection ShowDebugMenu\nsend DebugMenu IncreasePlayerLevel\nsend DebugMenu IncreasePlayerLevel");
			// Two increases give level 2, while the label shows one more, 3. Three decreases from
			// 2 stop at 0 rather than -1.
			Assert.Equal(2, GameData.Instance.GetCurrentCharacterLevelProgression().Level);
			Assert.Contains("DebugLevel [label \"3\"]", Show());
			Do("send DebugMenu DecreasePlayerLevel\nsend DebugMenu DecreasePlayerLevel\nsend DebugMenu DecreasePlayerLevel");
			Assert.Equal(0, GameData.Instance.GetCurrentCharacterLevelProgression().Level);
			Do("send LevelSelection HideDebugMenu");
			Assert.DoesNotContain("DebugLevel", Show());
		}
		finally
		{
			BuildConfig_Data.Instance.LevelSelectDebugMenu = false;
		}
	}

	[Fact]
	public void SettingsSwitchesShowOnOrOff()
	{
		Start("Settings");
		Do("wait 1");
		UISlider subtitles = GameObject.Find("UI Root/Settings/SliderSubtitles").GetComponent<UISlider>();
		UILabel label = GameObject.Find("UI Root/Settings/SliderSubtitles/OnOffLabel").GetComponent<UILabel>();
		// At 1 only the On sprite exists with the label "On". At 0 only the Off sprite exists, and
		// the label sits left of the slider's origin.
		subtitles.sliderValue = 1f;
		Do("wait 0.1");
		Assert.Equal("On", label.text);
		Assert.NotNull(GameObject.Find("UI Root/Settings/SliderSubtitles/SpriteOn"));
		Assert.Null(GameObject.Find("UI Root/Settings/SliderSubtitles/SpriteOff"));
		subtitles.sliderValue = 0f;
		Do("wait 0.1");
		Assert.Equal("Off", label.text);
		Assert.NotNull(GameObject.Find("UI Root/Settings/SliderSubtitles/SpriteOff"));
		Assert.Null(GameObject.Find("UI Root/Settings/SliderSubtitles/SpriteOn"));
		Assert.True(GameObject.Find("UI Root/Settings/SliderSubtitles/OnOffLabel").transform.localPosition.x < 0);
	}

	[Fact]
	public void WidgetsShowTheirValues()
	{
		Start("About");
		GameObject go = new GameObject("Star");
		go.SetActive(false);
		// The star's fields are set while inactive. A progression of 0.4 fills the slider only.
		// 1.5 shows the filled sprite and hides the slider.
		Star star = go.AddComponent<Star>();
		SceneTable.SetField(star, "_slider", SceneTable.Add<UISlider>("Slider", go));
		SceneTable.SetField(star, "_filledSprite", SceneTable.Add<UISprite>("Filled", go).gameObject);
		go.SetActive(true);
		star.SetProgression(0.4f);
		Assert.Equal(0.4f, star.Slider.sliderValue);
		Assert.False(star.FilledSprite.activeSelf);
		star.SetProgression(1.5f);
		Assert.True(star.FilledSprite.activeSelf && !star.Slider.gameObject.activeSelf);

		GameObject barGo = new GameObject("SkillBar");
		barGo.SetActive(false);
		SkillBar bar = barGo.AddComponent<SkillBar>();
		bar.Bars = SceneTable.Obj("Bars", barGo);
		// The bars are created in reverse order and looked up by name, so their order among
		// siblings does not matter.
		for (int i = 4; i >= 0; i--)
			SceneTable.Add<UISprite>("Bar" + i, bar.Bars);
		bar.BarsStartColor = Color.red;
		bar.BarsEndColor = new Color(0, 1, 0, 1);
		bar.WantedValue = 2;
		barGo.SetActive(true);
		Do("wait 1");
		Color[] colors = Enumerable.Range(0, 5).Select(i => bar.Bars.transform.Find("Bar" + i).GetComponent<UISprite>().color).ToArray();
		// With a WantedValue of 2, Bar1 is Color.Lerp(red, green, 0.25), which fits a step of 1/4
		// across five bars. Bars 2 to 4 stay black.
		Assert.Equal(new[] { Color.red, new Color(0.75f, 0.25f, 0, 1), Color.black, Color.black, Color.black }, colors);

		// 1280x720 with the banner (150 pixels at that width): the zone fills the 570 units above it.
		UIRoot root = SceneTable.Add<UIRoot>("Root");
		LayoutZone zone = SceneTable.Add<UISprite>("Zone", root.gameObject).gameObject.AddComponent<LayoutZone>();
		zone.UIRoot = root;
		zone.isCyteraBannerEnabled = true;
		Do("wait 0.1");
		// 720 − 150 = 570 for the height, and the zone's centre sits 150 / 2 = 75 units up.
		Assert.Equal(1280f, zone.transform.localScale.x, 2);
		Assert.Equal(570f, zone.transform.localScale.y, 2);
		Assert.Equal(75f, zone.transform.localPosition.y, 2);

		DifficultyBubble bubble = SceneTable.Add<DifficultyBubble>("Bubble");
		DifficultyBubble clicked = null;
		// The Clicked event passes the bubble itself, so the handler receives the same instance.
		bubble.Clicked += b => clicked = b;
		Do("send Bubble OnClick");
		Assert.Same(bubble, clicked);
	}
}
