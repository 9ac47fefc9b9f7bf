using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hidden component that drives the UnityService instances: it survives scene loads, starts each
/// service before its first Update and runs the services' coroutines.
/// </summary>
public class UnityServiceRunner : MonoBehaviour
{
	private static UnityServiceRunner _runner;
	private static readonly List<IUnityService> _services = new List<IUnityService>();
	private static readonly List<IUnityService> _started = new List<IUnityService>();

	public static UnityServiceRunner Runner
	{
		get
		{
			if (_runner == null)
			{
				GameObject runnerGo = new GameObject("UnityServiceRunner");
				DontDestroyOnLoad(runnerGo);
				_runner = runnerGo.AddComponent<UnityServiceRunner>();
				// A new runner (after the engine was reset) starts every service again.
				_started.Clear();
			}
			return _runner;
		}
	}

	/// <summary>
	/// Adds the service once; it is started on the runner's next Update.
	/// </summary>
	public static void Register(IUnityService service)
	{
		if (Runner != null && !_services.Contains(service))
		{
			_services.Add(service);
		}
	}

	private void Update()
	{
		// Index loop: a service's Start or Update may create another service.
		for (int i = 0; i < _services.Count; i++)
		{
			IUnityService service = _services[i];
			if (!_started.Contains(service))
			{
				_started.Add(service);
				service.Start();
			}
			service.Update();
		}
	}
}
