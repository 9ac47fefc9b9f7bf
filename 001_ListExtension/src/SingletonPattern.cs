using UnityEngine;

/// <summary>
/// The first instance to Awake with IsTheSingleton set becomes _instance. Later ones log an error,
/// are demoted and still get Init.
/// </summary>
public class SingletonPattern<T> : MonoBehaviour where T : Component {

	// Singleton Instantiation Management
	protected static T _instance;
	public bool IsTheSingleton = true;

	static SingletonPattern() { }
	public static string SingletonName
	{
		get
		{
			// For T = WebManager this gives "WebManagerSingleton".
			return typeof(T).ToString() + "Singleton";
		}
	}
	
	private static T Instantiate()
	{
		GameObject managerGo = new GameObject(SingletonName);
		// AddComponent runs Awake right away, which stores _instance before Instance reads it.
		return managerGo.AddComponent<T>();
	}
	
	public static bool IsValid() { return SingletonPattern<T>._instance != null; }

	public static T Instance
	{
		get
		{
			// no need to search
			if( SingletonPattern<T>._instance == null)
			{				
				// -> instantiate one
				Instantiate();
				
				// Name it
				SingletonPattern<T>._instance.gameObject.name = SingletonName;

				// Conderned by the singleton and error ?
				if( SingletonPattern<T>._instance == null && (SingletonPattern<T>._instance as ManagerSingleton<T>).IsTheSingleton )
					Debug.LogError("ManagerSingleton - The ManagerSingleton " + typeof(T).ToString() + " is not overriding correctly the Awake VIRTUAL function. Please do it to prevent null pointer !");
			}
			
			return SingletonPattern<T>._instance;
		}
	}

	protected virtual void Awake()
	{		
		if( SingletonPattern<T>._instance == null )
		{
			// this will override the unkown bug!
			if( IsTheSingleton )
				SingletonPattern<T>._instance = this as T;

			Init();
		}
		else
		{
			// if this is the SINGLETON
			if( IsTheSingleton )
			{
				Debug.LogError("ManagerSingleton - " + typeof(T).ToString() + " - you have two singleton of this type - please disable one, currently I disable the second one automatically" );

				// disable it : -> will call Init as follow
				IsTheSingleton = false;

				Init();
			}
		}
	}

	protected virtual void Init()
	{
	}
}
