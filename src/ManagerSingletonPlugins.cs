using UnityEngine;

/// <summary>
/// Self-creating singleton for the plug-in wrappers. Same life cycle as ManagerSingleton: the instance
/// is recorded in Awake before Init runs. Its GameObject is named after the type itself, because a
/// native plug-in calls back through UnitySendMessage on that name (e.g. "AmpsWrapper").
/// </summary>
public class ManagerSingletonPlugins<T> : MonoBehaviour where T : Component
{
	protected static T _instance;
	public bool IsTheSingleton = true;

	private static string SingletonName
	{
		get { return typeof(T).ToString(); }
	}

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject pluginGo = new GameObject(SingletonName);
				// AddComponent runs Awake right away, which stores _instance.
				T created = pluginGo.AddComponent<T>();
				// A plug-in class that does not derive from this one is recorded here.
				if (!(created is ManagerSingletonPlugins<T>))
				{
					_instance = created;
				}
				if (_instance == null)
				{
					Debug.LogError("ManagerSingletonPlugins - " + SingletonName + " does not call base.Awake()");
					return created;
				}
			}
			return _instance;
		}
	}

	protected virtual void Awake()
	{
		if (_instance == null)
		{
			if (IsTheSingleton)
			{
				_instance = this as T;
			}
			Init();
		}
		else if (IsTheSingleton)
		{
			Debug.LogError("ManagerSingletonPlugins - " + SingletonName + " - two singletons of this type, the second one is disabled");
			IsTheSingleton = false;
			Init();
		}
	}

	protected virtual void Init()
	{
	}
}
