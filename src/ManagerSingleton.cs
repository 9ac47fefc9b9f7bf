using UnityEngine;

/// <summary>
/// The first instance to Awake with IsTheSingleton set becomes _instance. Later ones log an error,
/// are demoted and still get Init.
/// </summary>
public class ManagerSingleton<T> : MonoBehaviour where T : Component {

	// Singleton Instantiation Management
	protected static T _instance;
	public bool IsTheSingleton = true;

	static ManagerSingleton() { }
	public static string SingletonName
	{
		get
		{
			// For T = WebManager this gives "WebManagerSingleton".
			return typeof(T).ToString() + "Singleton";
		}
	}
	
	public static T Instantiate()
	{
		GameObject managerGo = new GameObject(SingletonName);
		// AddComponent runs Awake right away, which stores _instance before Instance reads it.
		return managerGo.AddComponent<T>();
	}
	
	public static bool IsValid() { return ManagerSingleton<T>._instance != null; }

	public static T Instance
	{
		get
		{
			// no need to search
			if( ManagerSingleton<T>._instance == null)
			{				
				// -> instantiate one
				T created = Instantiate();

				// A component that is not a ManagerSingleton (an outside plug-in's class) has no
				// Awake of ours, so it is recorded here.
				if( !(created is ManagerSingleton<T>) )
					ManagerSingleton<T>._instance = created;

				// Conderned by the singleton and error ?
				if( ManagerSingleton<T>._instance == null )
					Debug.LogError("ManagerSingleton - The ManagerSingleton " + typeof(T).ToString() + " is not overriding correctly the Awake VIRTUAL function. Please do it to prevent null pointer !");
				else
					// Name it
					ManagerSingleton<T>._instance.gameObject.name = SingletonName;
			}
			
			return ManagerSingleton<T>._instance;
		}
	}

	protected virtual void Awake()
	{		
		if( ManagerSingleton<T>._instance == null )
		{
			// this will override the unkown bug!
			if( IsTheSingleton )
				ManagerSingleton<T>._instance = this as T;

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
