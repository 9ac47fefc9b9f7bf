using UnityEngine;

/// <summary>
/// Boot-scene component: its Update loads the next scene (the main menu) once, through the loading
/// screen. DevSplash calls base.Update only when its splash sequence has ended.
/// </summary>
public class SceneLoader : MonoBehaviour
{
	public string NextSceneName = "MainMenu";
	public string LoadingScreenPrefab = "LoadingScreen_Black";

	private bool _sceneRequested;

	public virtual void Start()
	{
		_sceneRequested = false;
	}

	public virtual void Update()
	{
		if (!_sceneRequested && !GameFlowManager.IsLoading())
		{
			_sceneRequested = true;
			GameFlowManager.LoadScene(NextSceneName, LoadingScreenPrefab);
		}
	}
}
