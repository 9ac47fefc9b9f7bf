// Stand-in for the Unity engine: EngineHost, the face the Host program and the tests use to play the engine's part.
//
//   RegisterScene(name, build)        a scene for Application.LoadLevel; build() creates its objects (index = order registered)
//   RegisterPrefab(path, build)       a prefab for Resources.Load(path) when no file has that path; built once, stays a template
//   ResourcesRoot                     folder read by Resources.Load (default: Resources, found by walking up)
//   PersistentDataPath                Application.persistentDataPath (PlayerPrefs.json lives there)
//   InternetReachability              what Application.internetReachability reports
//   LoadScene(name)                   loads the scene at once (Application.LoadLevel waits for the end of the frame)
//   Step(dt)                          run one frame of dt seconds
//   Reset()                           destroys every object, clears the engine's state (time, input, coroutines, caches);
//                                     registered scenes and prefabs and the paths stay
//   KeyDown/KeyUp, SetAxis            a key goes down/up at the next frame; an axis is held until set to 0
//   TouchBegin/TouchMove/TouchEnd     a finger (id 0 unless given) at a screen point; finger 0 also drives the mouse
//   RootObjects()                     the live root objects of the scene, in creation order (for the Host's show)
//   QuitRequested                     true once Application.Quit was called
//   Log, Exceptions                   where Debug's lines go (default: standard error), the exceptions scripts threw
// During a scene or prefab build Awake waits; after build() returns, each null serialized reference (public or
// [SerializeField] field of a UnityEngine.Object type) of the built components gets a blank placeholder: a new child
// GameObject named after the field, carrying the field's type (another engine object type: a new one named after the
// field); then Awake/OnEnable run; Start comes before the first Update. Strings, value types and collections stay as built.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static string s_resourcesRoot;

		/// <summary>Where Debug writes; set to null to silence.</summary>
		public static Action<string> Log = line => Console.Error.WriteLine(line);

		/// <summary>Exceptions thrown by scripts (messages, coroutines), logged and kept, as Unity goes on after them.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		public static void RegisterScene(string name, Action build)
		{
			int i = Engine.Scenes.FindIndex(s => s.Key == name);
			if (i >= 0) Engine.Scenes[i] = new KeyValuePair<string, Action>(name, build);
			else Engine.Scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void RegisterPrefab(string resourcePath, Func<GameObject> build)
		{
			Engine.Prefabs[resourcePath] = build;
			Engine.PrefabCache.Remove(resourcePath);
		}

		public static string ResourcesRoot
		{
			get { return s_resourcesRoot ?? (s_resourcesRoot = FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory)); }
			set { s_resourcesRoot = value; Resources.Reset(); }
		}

		private static string FindResources(string start)
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				string candidate = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(candidate)) return candidate;
			}
			return null;
		}

		public static string PersistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { Application.persistentDataPath = value; PlayerPrefs.Reset(); }
		}
		public static NetworkReachability InternetReachability { get { return Application.internetReachability; } set { Application.internetReachability = value; } }

		public static void LoadScene(string name) { Engine.LoadLevel(name); }

		public static void Step(float dt) { Engine.Step(dt); }
		public static void Reset()
		{
			Engine.Reset();
			Resources.Reset();
			Exceptions.Clear();
		}

		public static void KeyDown(KeyCode key) { Input.QueueKeyDown(key); }
		public static void KeyUp(KeyCode key) { Input.QueueKeyUp(key); }
		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
		/// <summary>The device's accelerometer (Input.acceleration, in g), held until set again.</summary>
		public static void SetAcceleration(Vector3 value) { Input.acceleration = value; }
		/// <summary>A finger goes down at the next frame; finger 0 also moves the mouse and presses its left button.</summary>
		public static void TouchBegin(Vector2 position, int fingerId = 0)
		{
			Input.QueueTouch(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
			if (fingerId == 0) { Input.QueueMouse(position); Input.QueueKeyDown(KeyCode.Mouse0); }
		}
		public static void TouchMove(Vector2 position, int fingerId = 0)
		{
			Input.QueueTouch(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Moved });
			if (fingerId == 0) Input.QueueMouse(position);
		}
		public static void TouchEnd(Vector2 position, int fingerId = 0)
		{
			Input.QueueTouch(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Ended });
			if (fingerId == 0) { Input.QueueMouse(position); Input.QueueKeyUp(KeyCode.Mouse0); }
		}

		public static GameObject[] RootObjects() { return Engine.Roots().ToArray(); }
		/// <summary>True once Application.Quit was called.</summary>
		public static bool QuitRequested { get { return Application.HasQuit; } }

		internal static void ReportException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}
	}
}
