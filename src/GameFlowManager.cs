using UnityEngine;

/// <summary>
/// Scene changes and the global pause. LoadScene records the wanted scene and spawns the named
/// loading-screen prefab (a LoadingScreen), which pauses the game, fades in, calls ChangeScene and
/// LoadingComplete, fades out and destroys itself. The pause stops game time (Time.timeScale 0);
/// the loading screens and the NGUI tweeners run on real time.
/// </summary>
public static class GameFlowManager
{
	private static string _sceneToLoad;
	private static bool _isLoading;
	private static Object _loadingScreen;
	private static bool _isPaused;

	/// <summary>
	/// Ignored while another scene change is under way.
	/// </summary>
	public static void LoadScene(string sceneName, string loadingScreenPrefab)
	{
		if (IsLoading())
		{
			Debug.LogWarning("GameFlowManager - already loading " + _sceneToLoad + ", " + sceneName + " is ignored");
			return;
		}

		_sceneToLoad = sceneName;
		_isLoading = true;

		Object loadingScreen = string.IsNullOrEmpty(loadingScreenPrefab) ? null : Resources.Load(loadingScreenPrefab);
		if (loadingScreen != null)
		{
			_loadingScreen = Object.Instantiate(loadingScreen);
		}
		else
		{
			Debug.LogWarning("GameFlowManager - no loading screen " + loadingScreenPrefab + ", changing scene directly");
			ChangeScene();
			LoadingComplete();
		}
	}

	public static void ChangeScene()
	{
		Application.LoadLevel(_sceneToLoad);
	}

	public static AsyncOperation ChangeSceneAsynch()
	{
		return Application.LoadLevelAsync(_sceneToLoad);
	}

	public static void LoadingComplete()
	{
		_isLoading = false;
	}

	/// <summary>
	/// True from LoadScene until LoadingComplete, unless the loading screen was destroyed first.
	/// </summary>
	public static bool IsLoading()
	{
		return _isLoading && _loadingScreen != null;
	}

	/// <summary>
	/// Also tells the running game manager, which hides its stage message while paused.
	/// </summary>
	public static void SetPause(bool pause)
	{
		bool changed = _isPaused != pause;
		_isPaused = pause;
		Time.timeScale = pause ? 0.0f : 1.0f;

		if (changed && ManagerSingleton<GameManager>.IsValid() && MessagePopup.IsValid())
		{
			ManagerSingleton<GameManager>.Instance.OnGamePause(pause);
		}
	}

	public static bool IsPaused()
	{
		return _isPaused;
	}
}
