using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs A2, A3 and G1-G3: the loading screen's fades, the download screen, asset bundles from the
/// cache or the CDN, the CDN swaps and the splash image. The bundle rules run against a CDN folder
/// of their own, put first in the config's remote paths.
/// </summary>
public class AssetsTests : Run, IDisposable
{
	readonly string _cdn;

	public AssetsTests()
	{
		_cdn = Path.Combine(DataFolder + "-cdn");
	}

	/// <summary>
	/// The bundle services of a new process: no dictionary read, nothing loaded.
	/// </summary>
	static void NewServices()
	{
		foreach (Type service in new[] { typeof(UnityService<BundleLibrary>), typeof(UnityService<BundleDownloadManager>) })
			service.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// A CDN holding Pic (and its retina and French variants), Level2 needing Pic, and Level
	/// needing Pic and Missing, whose file is not there.
	/// </summary>
	void UseOwnCdn()
	{
		Directory.CreateDirectory(_cdn);
		File.WriteAllText(Path.Combine(_cdn, "BundleDictionary.json"), @"{ ""Bundles"": [
			{ ""Name"": ""Pic"", ""Type"": ""Texture2D"", ""Version"": 1 },
			{ ""Name"": ""Pic+retina"", ""Type"": ""Texture2D"", ""Version"": 1 },
			{ ""Name"": ""Pic+fr"", ""Type"": ""Texture2D"", ""Version"": 1 },
			{ ""Name"": ""Level2"", ""Type"": ""Texture2D"", ""Version"": 1, ""Dependencies"": [ ""Pic"" ] },
			{ ""Name"": ""Level"", ""Type"": ""Texture2D"", ""Version"": 1, ""Dependencies"": [ ""Pic"", ""Missing"" ] },
			{ ""Name"": ""Missing"", ""Type"": ""Texture2D"", ""Version"": 1 } ] }");
		foreach (string name in new[] { "Pic", "Pic+retina", "Pic+fr", "Level2", "Level" })
			File.WriteAllText(Path.Combine(_cdn, name + ".unity3d"), name + "=BundleAssets/Blank\n");
		BundleConfig.Instance.BundleRemotePaths.Insert(0, new Uri(_cdn).AbsoluteUri);
		EngineHost.PersistentDataPath = DataFolder;
	}

	public new void Dispose()
	{
		BundleConfig.Instance.BundleRemotePaths.Remove(new Uri(_cdn).AbsoluteUri);
		BundleConfig.Instance.CurrentRetinaDisplay = false;
		BundleConfig.Instance.CurrentBundlePathIndex = 0;
		ManagerSingletonPlugins<AmpsWrapper>.Instance.StopAllDownload();
		Environment.SetEnvironmentVariable("AMPS_SOURCE_DIR", null);
		NewServices();
		base.Dispose();
		if (Directory.Exists(_cdn))
			Directory.Delete(_cdn, true);
	}

	static BundleLibrary Library { get { return UnityService<BundleLibrary>.Instance; } }
	static BundleDownloadManager Manager { get { return UnityService<BundleDownloadManager>.Instance; } }

	/// <summary>
	/// Loads one bundle and returns "ok NAME" or "fail ERRORCODE" once it called back ("none" if not).
	/// </summary>
	static string Load(string id)
	{
		string result = "none";
		Manager.LoadBundle(id, false, (b, o) => result = "ok " + b.Name, (b, e, err, o) => result = "fail " + e, null);
		Do("wait 0.2");
		return result;
	}

	[Fact]
	public void TheLoadingScreenFadesOutOverItsOwnTime()
	{
		Start("About");
		GameFlowManager.LoadScene("Settings", "LoadingScreen_Black");
		GameObject.Find("LoadingScreen_Black(Clone)").GetComponent<FadingLoadingScreen>().mf_fadeOutTime = 3f;
		Do("wait 2.5");
		Assert.NotNull(GameObject.Find("LoadingScreen_Black(Clone)"));
		Do("wait 2");
		Assert.Null(GameObject.Find("LoadingScreen_Black(Clone)"));
	}

	[Fact]
	public void DownloadScreenShowsProgressThenTheErrorAndARetryThatEndsDownloaded()
	{
		string amps = DataFolder + "-amps";
		Directory.CreateDirectory(amps);
		string served = Path.Combine(EngineHost.ResourcesRoot, "..", "Amps");
		File.Copy(Path.Combine(served, "Toxicity.unity3d"), Path.Combine(amps, "Toxicity.unity3d"));
		Environment.SetEnvironmentVariable("AMPS_SOURCE_DIR", amps);
		try
		{
			// The screen asks before downloading, as on the game's first run.
			DownloadingScreen.sPromptToDownload = true;
			Start("GameSelection");
			Do("key RightArrow\nwait 1\nkey Return\nwait 1\nsend PopupMenuSingleton ClickOnYes\nwait 3");
			Assert.Equal("DownloadScene", Application.loadedLevelName);
			Assert.Contains("New content is available. Download it now?", Show());
			Do("send PopupMenuSingleton ClickOnYes\nwait 0.1");
			Assert.InRange(GameObject.Find("_progressionSlider").GetComponent<UISlider>().sliderValue, 0.01f, 0.99f);
			Do("wait 5");
			Assert.Contains("A file could not be downloaded. Try again?", Show());
			File.Copy(Path.Combine(served, "Video_Tutorial_TC.mp4"), Path.Combine(amps, "Video_Tutorial_TC.mp4"));
			Do("send PopupMenuSingleton ClickOnYes\nwait 8");
			Assert.Equal("GameSelection", Application.loadedLevelName);
			Assert.True(File.Exists(Path.Combine(DataFolder, "Video_Tutorial_TC.mp4")));
			Assert.True(Library.GetBundleInfo("Toxicity", true).HasBundleProvider);
		}
		finally
		{
			Directory.Delete(amps, true);
		}
	}

	[Fact]
	public void ABundleDownloadsWithItsDependenciesIntoTheCacheThenLoadsFromIt()
	{
		UseOwnCdn();
		BundleInfo level = null;
		BundleDownloadManager.DownloadBundleHelper group = Manager.LoadBundleAndDependencies("Level2", false, (b, o) => level = b, null, null);
		Do("wait 0.5");
		Assert.Equal("Level2", level.Name);
		Assert.Equal(1f, group.GetProgress());
		Assert.Equal("Blank", level.Asset.name);
		Assert.True(File.Exists(Path.Combine(DataFolder, "BundleCache", "Pic.unity3d")));
		Assert.True(File.Exists(Path.Combine(DataFolder, "BundleCache", "Level2.unity3d")));

		// Cache before download: the CDN no longer has them, a new process still loads them.
		File.Delete(Path.Combine(_cdn, "Pic.unity3d"));
		File.Delete(Path.Combine(_cdn, "Level2.unity3d"));
		NewServices();
		Assert.Equal("ok Level2", Load("Level2"));
		Assert.Equal("ok Pic", Load("Pic"));
		Assert.Equal("fail BundleNameDoesNotExist", Load("Nope"));
	}

	[Fact]
	public void APausedDownloadWaitsAndEndsAfterTheResume()
	{
		UseOwnCdn();
		Manager.Paused = true;
		Assert.Equal("none", Load("Pic"));
		Manager.Paused = false;
		Do("wait 0.2");
		Assert.Equal("ok Pic", Load("Pic"));
	}

	[Fact]
	public void TheVariantThatBestFitsTheDeviceTagsIsChosen()
	{
		UseOwnCdn();
		// The French variant never fits an English device; retina fits only a retina display.
		Assert.Equal("Pic", Library.GetBundleInfo("Pic").Name);
		BundleConfig.Instance.CurrentRetinaDisplay = true;
		Assert.Equal("Pic+retina", Library.GetBundleInfo("Pic").Name);
		Assert.Equal("ok Pic+retina", Load("Pic"));
		// With local assets first, a fitting variant in the cache wins over a heavier one.
		BundleConfig.Instance.CurrentRetinaDisplay = false;
		Assert.Equal("ok Pic", Load("Pic"));
		BundleConfig.Instance.CurrentRetinaDisplay = true;
		Library.GetBundleInfo("Pic+retina").UnloadBundle(true);
		File.Delete(Path.Combine(DataFolder, "BundleCache", "Pic+retina.unity3d"));
		Assert.Equal("Pic", Library.GetBundleInfo("Pic", true).Name);
	}

	[Fact]
	public void AFailedDependencyOrALaterFailedMemberFailsTheGroup()
	{
		UseOwnCdn();
		string result = "none";
		Manager.LoadBundleAndDependencies("Level", false, (b, o) => result = "ok", (b, e, err, o) => result = "fail " + e, null);
		Do("wait 0.5");
		Assert.Equal("fail DownloadError", result);
		Assert.False(File.Exists(Path.Combine(DataFolder, "BundleCache", "Level.unity3d")));

		result = "none";
		Manager.LoadBundlesAndDependencies(new[] { "Pic", "Missing" }, false, (b, o) => result = "ok", (b, e, err, o) => result = "fail " + e, null);
		Do("wait 0.5");
		Assert.Equal("fail DownloadError", result);

		// With no failure callback: an unknown name, and a bundle whose file arrives empty.
		Assert.Null(Manager.LoadBundleAndDependencies("Nope", false, null, null, null));
		File.WriteAllText(Path.Combine(_cdn, "Pic+fr.unity3d"), "");
		BundleDownloadManager.DownloadBundleHelper group = Manager.DownloadBundleAndDependencies("Pic+fr", false, null, null, null);
		Do("wait 0.5");
		Assert.True(group.Finished);
	}

	[Fact]
	public void CdnSwapsPutTheBundledTextureAndAtlasInPlace()
	{
		Start();
		Do("wait 10");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		CyteraBanner banner = ((MainMenu)UnityEngine.Object.FindObjectOfType(typeof(MainMenu))).CyteraBanner;
		Assert.Equal("Image_CyteraBanner", banner.GetComponent<UITexture>().mainTexture.name);
		// A bundle of another type leaves the banner's texture in place.
		Manager.LoadBundle("Toxicity", false, (b, o) => banner.OnAssetLoaded(b, banner), null, null);
		Do("wait 0.5");
		Assert.Equal("Image_CyteraBanner", banner.GetComponent<UITexture>().mainTexture.name);

		UIAtlas bundled = null;
		EngineHost.RegisterPrefab("Bundles/Prefabs/Atlas_MainMenu", () =>
		{
			bundled = new GameObject("Atlas_MainMenu").AddComponent<UIAtlas>();
			bundled.spriteMaterial = new Material { mainTexture = new Texture2D(1, 1) { name = "Atlas_MainMenu_SD" } };
			return bundled.gameObject;
		});
		UIAtlas current = new GameObject("Current").AddComponent<UIAtlas>();
		current.spriteMaterial = new Material { mainTexture = new Texture2D(1, 1) { name = "Default" } };
		GameObject reference = new GameObject("Atlas_MainMenu");
		reference.AddComponent<UIAtlas>().replacement = current;
		AssetsSceneManager.Instance.AtlasRefs.Add(reference.AddComponent<CDNAtlasRef>());
		// An atlas with no replacement yet gets the bundled one too.
		GameObject bare = new GameObject("Atlas_MainMenu");
		bare.AddComponent<UIAtlas>();
		AssetsSceneManager.Instance.AtlasRefs.Add(bare.AddComponent<CDNAtlasRef>());
		AssetsSceneManager.Instance.Load();
		Do("wait 0.5");
		Assert.True(AssetsSceneManager.Instance.IsFinished);
		Assert.Same(bundled, reference.GetComponent<UIAtlas>().replacement);
		Assert.Same(bundled, bare.GetComponent<UIAtlas>().replacement);
	}

	[Fact]
	public void MeshRendererNamesFillEveryMaterialSlot()
	{
		Start("About");
		Material[] refs = { new Material(), new Material() };
		for (int i = 0; i < 2; i++)
		{
			GameObject holder = new GameObject("M" + i);
			holder.AddComponent<BundleMaterialReference>().MaterialRef = refs[i];
			AssetsSceneManager.Instance.AssetsDatas["M" + i] = holder;
		}
		GameObject target = new GameObject("Target");
		target.SetActive(false);
		target.AddComponent<MeshRenderer>().materials = new Material[2];
		target.AddComponent<BundleMeshRendererName>().BundleNames = new List<string> { "M0", "M1" };
		target.SetActive(true);
		Assert.Equal(refs, target.GetComponent<MeshRenderer>().materials);
	}

	[Fact]
	public void ImageStringLeavesEachSpriteAGapOfItsOwnWidth()
	{
		Start("About");
		GameObject line = new GameObject("Line");
		line.SetActive(false);
		UILabel label = line.AddComponent<UILabel>();
		label.font = new GameObject("Font").AddComponent<UIFont>();
		label.text = "a[0]b[1]c";
		ImageString imageString = line.AddComponent<ImageString>();
		imageString.sprites = new List<UISprite>();
		// A space is 8 wide: the first sprite takes one, the second five.
		foreach (float width in new[] { 8f, 40f })
		{
			UISprite sprite = new GameObject("Sprite").AddComponent<UISprite>();
			sprite.transform.localScale = new Vector3(width, 8f, 1f);
			imageString.sprites.Add(sprite);
		}
		line.SetActive(true);
		Do("wait 0.1");
		Assert.Equal("a b     c", label.text);
	}

	[Fact]
	public void SplashShowsTheDefaultImageThenTheDownloadedOne()
	{
		Directory.CreateDirectory(DataFolder);
		File.Copy(Path.Combine(EngineHost.ResourcesRoot, "..", "Amps", "Image_Splash+en+2000x800.png"), Path.Combine(DataFolder, "Image_Splash+en+2000x800.png"));
		Start();
		UITexture splash = GameObject.Find("SplashImage").GetComponent<UITexture>();
		Assert.Equal("Image_Splash+en", splash.mainTexture.name);
		Do("wait 3");
		Assert.True(File.Exists(Path.Combine(DataFolder, "LanguagePack_en.txt")));
		Assert.Equal(2000, splash.mainTexture.width);

		// A loader destroyed before its splash file arrives again is not called back.
		GameObject loader = new GameObject("Loader");
		loader.AddComponent<UITexture>();
		loader.AddComponent<ImageLoader>().camera = new GameObject("Camera").AddComponent<Camera>();
		Do("wait 0.1");
		UnityEngine.Object.Destroy(loader);
		Do("wait 0.1");
		File.SetLastWriteTimeUtc(Path.Combine(DataFolder, "Image_Splash+en+2000x800.png"), DateTime.UtcNow.AddMinutes(1));
		Do("wait 0.1");
		Assert.Empty(EngineHost.Exceptions);
	}
}
