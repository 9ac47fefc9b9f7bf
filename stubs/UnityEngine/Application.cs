// Stand-in for the Unity engine: Application, Time, Screen, SystemInfo, Debug, Handheld, QualitySettings.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34 }
	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0 }

	/// <summary>The running application: scenes, platform, paths.</summary>
	public static class Application
	{
		private static string s_persistentDataPath;

		public static string persistentDataPath
		{
			get
			{
				// Unity gives a platform folder; here it is a PlayerData folder under the current
				// directory, created on every read if absent.
				if (s_persistentDataPath == null) s_persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PlayerData");
				Directory.CreateDirectory(s_persistentDataPath);
				return s_persistentDataPath;
			}
			internal set { s_persistentDataPath = value; }
		}
		/// <summary>The folder that holds Resources (Unity's Assets folder), else the program's folder.</summary>
		public static string dataPath { get { string r = EngineHost.ResourcesRoot; return r != null ? Path.GetDirectoryName(Path.GetFullPath(r).TrimEnd('/', '\\')) : AppContext.BaseDirectory; } }
		/// <summary>
		/// Android unless the host sets it, unlike Unity, which reports the real platform.
		/// </summary>
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		/// <summary>
		/// Always false, even where Unity would report the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
		public static int targetFrameRate { get; set; } = 30;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		/// <summary>
		/// Set by the host, not measured from the network as in Unity.
		/// </summary>
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isLoadingLevel { get { return Engine.PendingLevel != null; } }
		internal static int loadedLevel { get; private set; } = -1;
		public static string loadedLevelName { get; private set; } = "";
		/// <summary>True once Quit was called; the host ends its loop.</summary>
		internal static bool HasQuit { get; private set; }

		public static void Quit() { HasQuit = true; }
		/// <summary>The level loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.PendingLevel = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.PendingLevelOperation = op;
			Engine.PendingLevel = name;
			return op;
		}

		internal static void SetLoaded(int index, string name) { loadedLevel = index; loadedLevelName = name; }
		internal static void Reset() { loadedLevel = -1; loadedLevelName = ""; HasQuit = false; targetFrameRate = 30; }
	}

	/// <summary>Game time, advanced by the frame loop.</summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get { return InFixedStep ? fixedDeltaTime : s_deltaTime; } }
		internal static bool InFixedStep;
		private static float s_deltaTime;
		internal static float unscaledDeltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			s_deltaTime = dt * timeScale;
			time += s_deltaTime;
		}
		internal static void Reset() { time = s_deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static float dpi { get { return 160f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in Device"; } }
		public static string deviceUniqueIdentifier { get { return "00000000-0000-0000-0000-000000000000"; } }
	}

	/// <summary>The log: messages go to standard error.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		private static void Write(string prefix, object message)
		{
			// Nothing is written while EngineHost.Log is null, where Unity logs every call.
			if (EngineHost.Log != null) EngineHost.Log(prefix + message);
		}
	}

	/// <summary>The device: the activity indicator is not drawn.</summary>
	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}

	public static class QualitySettings
	{
		/// <summary>
		/// A fixed list, not the project's quality levels as in Unity.
		/// </summary>
		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
	}
}
