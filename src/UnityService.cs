using System.Collections;
using UnityEngine;

/// <summary>
/// Lazily created service singleton (a plain class, built with new T()). The instance is recorded
/// before it is handed to the runner, and Start runs on the runner's next frame, so a service whose
/// constructor or Start reaches another service (GameData and GameCenterService) finds it created.
/// </summary>
public class UnityService<T> : IUnityService where T : UnityService<T>, new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T();
			}
			UnityServiceRunner.Register(_instance);
			return _instance;
		}
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Runs the routine on the runner's GameObject, which survives scene loads.
	/// </summary>
	public Coroutine StartCoroutine(IEnumerator routine)
	{
		return UnityServiceRunner.Runner.StartCoroutine(routine);
	}
}
