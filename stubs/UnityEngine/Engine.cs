// Stand-in for the Unity engine: the runtime behind it (object registry, life-cycle messages, frame loop, scene loading).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The engine's inner state; the host drives it through EngineHost.</summary>
	internal static class Engine
	{
		private sealed class BuildFrame
		{
			public bool Prefab;
			public readonly List<GameObject> Created = new List<GameObject>();
			public readonly List<Component> Pending = new List<Component>();
		}

		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly Stack<BuildFrame> s_builds = new Stack<BuildFrame>();
		private static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
		internal static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		internal static bool InFrame;
		internal static string PendingLevel;
		internal static AsyncOperation PendingLevelOperation;
		private static float s_fixedAccumulator;

		internal static void Register(GameObject go)
		{
			go._eLive = s_builds.Count == 0 || !s_builds.Peek().Prefab;
			if (s_builds.Count > 0) s_builds.Peek().Created.Add(go);
			if (go._eLive) s_objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects() { return s_objects.Where(g => !g._eDestroyed).ToArray(); }
		internal static IEnumerable<GameObject> Roots() { return LiveObjects().Where(g => g.transform.parent == null); }

		internal static List<Object> FindLive(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				else found.AddRange(go._eComponents.Where(c => !c._eDestroyed && type.IsInstanceOfType(c)));
			}
			return found;
		}

		internal static T[] Typed<T>(Type type, IEnumerable<Component> items) where T : Component
		{
			Component[] list = items.ToArray();
			if (!typeof(Component).IsAssignableFrom(type)) return list.Cast<T>().ToArray();
			Array arr = Array.CreateInstance(type, list.Length);
			Array.Copy(list, arr, list.Length);
			return (T[])arr;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
				Type t = types.FirstOrDefault(x => x.Name == name);
				if (t != null) return t;
			}
			return null;
		}

		// ---- life cycle ----

		internal static void ComponentAdded(Component c)
		{
			if (!c.gameObject._eLive) return;
			if (s_builds.Count > 0) { s_builds.Peek().Pending.Add(c); return; }
			if (c.gameObject.activeInHierarchy) Awake(c);
		}

		private static void Awake(Component c)
		{
			if (c._eAwoken || c._eDestroyed) return;
			c._eAwoken = true;
			Messages.Call(c, "Awake", null);
			if (c is Behaviour b && b._eEnabled && !c._eDestroyed && c.gameObject.activeInHierarchy) Messages.Call(c, "OnEnable", null);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (!go._eLive || s_builds.Count > 0) return;
			foreach (Component c in go._eComponents.ToArray())
			{
				if (c._eDestroyed) continue;
				if (nowActive)
				{
					if (!c._eAwoken) Awake(c);
					else if (c is Behaviour b && b._eEnabled) Messages.Call(c, "OnEnable", null);
				}
				else if (c._eAwoken)
				{
					if (c is Behaviour b && b._eEnabled) Messages.Call(c, "OnDisable", null);
					if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
				}
			}
			foreach (Transform child in go.transform._eChildren.ToArray())
				if (child.gameObject._eActiveSelf) ActiveChanged(child.gameObject, nowActive);
		}

		/// <summary>Runs a scene or prefab build: Awake waits until build returns and null references are filled.</summary>
		internal static T RunBuild<T>(Func<T> build, bool prefab)
		{
			BuildFrame frame = new BuildFrame { Prefab = prefab || (s_builds.Count > 0 && s_builds.Peek().Prefab) };
			s_builds.Push(frame);
			T result;
			try
			{
				result = build();
				// Null serialized object references of everything the build made are filled with
				// blanks before any Awake runs; Unity would leave them null.
				Placeholders.Fill(frame.Created.ToList(), 0);
			}
			finally { s_builds.Pop(); }
			if (s_builds.Count > 0)
			{
				if (!frame.Prefab) s_builds.Peek().Created.AddRange(frame.Created);
				s_builds.Peek().Pending.AddRange(frame.Pending);
				return result;
			}
			if (!frame.Prefab)
				foreach (Component c in frame.Pending)
					if (!c._eDestroyed && c.gameObject.activeInHierarchy) Awake(c);
			return result;
		}

		// ---- destroying ----

		internal static void ScheduleDestroy(Object obj, float delay) { s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj)) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) ActiveChanged(go, false);
				DestroyTree(go);
				go.transform.SetParentSilently(null);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c)
			{
				if (c._eAwoken && c.gameObject.activeInHierarchy && c is Behaviour b && b._eEnabled) Messages.Call(c, "OnDisable", null);
				if (c._eAwoken) Messages.Call(c, "OnDestroy", null);
				Kill(c);
				c.gameObject._eComponents.Remove(c);
			}
			else obj._eDestroyed = true;
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform._eChildren.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go._eComponents.ToArray())
			{
				if (c._eAwoken && !c._eDestroyed) Messages.Call(c, "OnDestroy", null);
				Kill(c);
			}
			go._eDestroyed = true;
			s_objects.Remove(go);
		}

		private static void Kill(Component c)
		{
			if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			c._eDestroyed = true;
		}

		private static void ProcessDestroyQueue()
		{
			foreach (KeyValuePair<Object, float> e in s_destroyQueue.ToArray())
			{
				if (e.Value > Time.time) continue;
				s_destroyQueue.Remove(e);
				DestroyNow(e.Key);
			}
		}

		// ---- frame loop ----

		internal static void Step(float dt)
		{
			InFrame = true;
			try
			{
				Time.Advance(dt);
				Input.BeginFrame();
				AudioSource.Tick(Time.unscaledDeltaTime);
				ForEachBehaviour(StartIfNeeded);
				s_fixedAccumulator += Time.deltaTime;
				int guard = 0;
				while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && guard++ < 10)
				{
					s_fixedAccumulator -= Time.fixedDeltaTime;
					Time.InFixedStep = true;
					try
					{
						ForEachBehaviour(b => { if (b._eStarted) Messages.Call(b, "FixedUpdate", null); });
						Physics.Simulate();
					}
					finally { Time.InFixedStep = false; }
				}
				// Once 10 fixed steps have run in a frame, the leftover time is dropped: a 0.5 s
				// frame with fixedDeltaTime 0.02 runs 10 steps (0.2 s) and discards 0.3 s; Unity
				// instead bounds catch-up by Time.maximumDeltaTime.
				if (guard >= 10) s_fixedAccumulator = 0f;
				ForEachBehaviour(StartIfNeeded);
				ForEachBehaviour(b => { if (b._eStarted) Messages.Call(b, "Update", null); });
				Coroutines.Resume(Coroutines.Phase.Update);
				ForEachBehaviour(b => { if (b._eStarted) Messages.Call(b, "LateUpdate", null); });
				Coroutines.Resume(Coroutines.Phase.EndOfFrame);
				ProcessDestroyQueue();
				ProcessPendingLoads();
			}
			finally { InFrame = false; }
		}

		private static void StartIfNeeded(MonoBehaviour b)
		{
			if (b._eStarted) return;
			b._eStarted = true;
			Messages.Call(b, "Start", null);
		}

		/// <summary>Calls action on the behaviours live when the pass starts (one enabled or made during it waits for the
		/// next pass, as in Unity) that are still live when their turn comes.</summary>
		private static void ForEachBehaviour(Action<MonoBehaviour> action)
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in s_objects)
				if (!go._eDestroyed && go.activeInHierarchy)
					live.AddRange(go._eComponents.OfType<MonoBehaviour>().Where(IsLive));
			foreach (MonoBehaviour b in live)
				if (IsLive(b)) action(b);
		}

		private static bool IsLive(MonoBehaviour b)
		{
			return !b._eDestroyed && b._eEnabled && b._eAwoken && !b.gameObject._eDestroyed && b.gameObject.activeInHierarchy;
		}

		internal static void SendToAll(string message, object arg)
		{
			foreach (GameObject go in s_objects.ToArray())
				if (!go._eDestroyed && go.activeInHierarchy)
					foreach (Component c in go._eComponents.ToArray())
						if (c is MonoBehaviour && !c._eDestroyed) Messages.Call(c, message, arg);
		}

		// ---- scenes ----

		private static bool s_loading;

		internal static void LoadLevel(string name)
		{
			PendingLevel = name;
			if (!InFrame) ProcessPendingLoads();
		}

		/// <summary>Loads the level asked for (and any level asked for while loading it).</summary>
		internal static void ProcessPendingLoads()
		{
			if (s_loading) return;
			s_loading = true;
			try { while (PendingLevel != null) DoLoadLevel(); }
			finally { s_loading = false; }
		}

		private static void DoLoadLevel()
		{
			string name = PendingLevel;
			PendingLevel = null;
			AsyncOperation op = PendingLevelOperation;
			PendingLevelOperation = null;
			// A level is a name in the host's Scenes list, built by running its action rather than
			// read from the build's scene data as in Unity; its index is its place in that list.
			int index = Scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				if (op != null) op.Finish();
				return;
			}
			foreach (GameObject root in Roots().ToArray())
				if (!root._eDontDestroy) DestroyNow(root);
			foreach (KeyValuePair<Object, float> e in s_destroyQueue.ToArray())
				if (Object.IsNull(e.Key)) s_destroyQueue.Remove(e);
			bool first = Application.loadedLevel < 0;
			Application.SetLoaded(index, name);
			RunBuild(() => { Scenes[index].Value(); return 0; }, false);
			if (!first) SendToAll("OnLevelWasLoaded", index);
			if (op != null) op.Finish();
		}

		/// <summary>
		/// Tears the world down between runs, which Unity has no call for: roots are destroyed for
		/// up to five passes while objects remain, any still left are marked destroyed without
		/// messages, and the other engine statics are reset.
		/// </summary>
		internal static void Reset()
		{
			for (int pass = 0; pass < 5 && s_objects.Count > 0; pass++)
				foreach (GameObject root in Roots().ToArray()) DestroyNow(root);
			foreach (GameObject left in s_objects)
			{
				left._eDestroyed = true;
				foreach (Component c in left._eComponents) c._eDestroyed = true;
			}
			s_objects.Clear();
			s_builds.Clear();
			s_destroyQueue.Clear();
			PrefabCache.Clear();
			PendingLevel = null;
			PendingLevelOperation = null;
			s_fixedAccumulator = 0f;
			InFrame = false;
			s_loading = false;
			Coroutines.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			PlayerPrefs.Reset();
			Physics.Reset();
			AudioSource.Reset();
		}
	}

	/// <summary>Calls a message by name on a component: the most derived method of that name, whatever its access.</summary>
	internal static class Messages
	{
		private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

		private static MethodInfo[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			if (s_cache.TryGetValue(key, out MethodInfo[] found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				if (ms.Length > 0) { found = ms; break; }
			}
			s_cache[key] = found;
			return found;
		}

		/// <summary>Calls the message (one that returns IEnumerator runs as a coroutine); false when the target has no such method.</summary>
		internal static bool Call(Object target, string name, object arg)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0) return false;
			// Any message returning IEnumerator is started as a coroutine, Update included, while
			// Unity refuses coroutines for Update, LateUpdate and FixedUpdate.
			if (Invoke(target, ms, arg, true) is System.Collections.IEnumerator routine && target is MonoBehaviour mb) Coroutines.Start(mb, routine);
			return true;
		}

		private static object Invoke(Object target, MethodInfo[] ms, object arg, bool log)
		{
			MethodInfo m = arg == null
				? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms[0]
				: ms.FirstOrDefault(x => x.GetParameters().Length == 1 && Fits(x.GetParameters()[0].ParameterType, arg)) ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0) ?? ms[0];
			object[] args = new object[0];
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				args = new object[] { arg == null ? (p.IsValueType ? Activator.CreateInstance(p) : null) : Convert(p, arg) };
			}
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { EngineHost.ReportException(e.InnerException ?? e); return null; }
		}

		/// <summary>A string fits a GameObject or component parameter: it names an active object (name or path).</summary>
		private static bool Fits(Type p, object arg)
		{
			// A message argument is converted: a string for a GameObject or component parameter is
			// found with GameObject.Find, and IConvertible values fill primitive or enum
			// parameters; Unity's SendMessage converts neither.
			if (p.IsInstanceOfType(arg)) return true;
			if (arg is string && (p == typeof(GameObject) || typeof(Component).IsAssignableFrom(p))) return true;
			return arg is IConvertible && (p.IsPrimitive || p.IsEnum) && !(arg is string);
		}

		private static object Convert(Type p, object arg)
		{
			if (p.IsInstanceOfType(arg)) return arg;
			if (arg is string path && (p == typeof(GameObject) || typeof(Component).IsAssignableFrom(p)))
			{
				GameObject go = GameObject.Find(path);
				return go == null || p == typeof(GameObject) ? go : (object)go.GetComponent(p);
			}
			try { return p.IsEnum ? Enum.ToObject(p, arg) : System.Convert.ChangeType(arg, p, System.Globalization.CultureInfo.InvariantCulture); }
			catch (Exception) { return p.IsValueType ? Activator.CreateInstance(p) : null; }
		}

		/// <summary>SendMessage to every MonoBehaviour of an active object.</summary>
		internal static bool SendTo(GameObject go, string name, object arg)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go._eComponents.ToArray())
				if (c is MonoBehaviour && !c._eDestroyed) any |= Call(c, name, arg);
			return any;
		}
	}
}
