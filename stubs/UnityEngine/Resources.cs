// Stand-in for the Unity engine: Resources (files under ResourcesRoot, else the host's prefab table), TextAsset, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	/// <summary>
	/// Resources.Load(path) looks, under EngineHost.ResourcesRoot, for a file named path plus any extension:
	/// .png/.jpg give a Texture2D; .json gives a ScriptableObject when the type asked for is one, or when the JSON
	/// has a "$type" member naming one, or when the file is named after one, else a TextAsset; any other file gives
	/// a TextAsset. With no file, the prefab table (EngineHost.RegisterPrefab) builds the prefab once; it stays a
	/// template (not live) until Instantiate'd. A JSON member that fills a UnityEngine.Object field holds a resource path.
	/// </summary>
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			Object found = LoadFile(path, type);
			if (found == null)
			{
				GameObject prefab = LoadPrefab(path);
				if (prefab != null) found = type.IsInstanceOfType(prefab) ? prefab : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
			}
			return found != null && type.IsInstanceOfType(found) ? found : null;
		}

		/// <summary>
		/// This only drops the asset from the file cache, so the object stays usable and the next
		/// Load of its path reads the file again. Unity frees the asset's memory instead.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in s_cache.Where(kv => kv.Value == (object)assetToUnload).Select(kv => kv.Key).ToArray()) s_cache.Remove(key);
		}

		internal static void Reset() { s_cache.Clear(); }
		internal static bool IsAsset(Object obj) { return s_cache.Values.Any(v => ReferenceEquals(v, obj)) || Engine.PrefabCache.Values.Any(v => ReferenceEquals(v, obj)); }

		internal static GameObject LoadPrefab(string path)
		{
			if (Engine.PrefabCache.TryGetValue(path, out GameObject cached) && cached != null) return cached;
			if (!Engine.Prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
			GameObject prefab = Engine.RunBuild(build, true);
			Engine.PrefabCache[path] = prefab;
			return prefab;
		}

		private static Object LoadFile(string path, Type type)
		{
			if (s_cache.TryGetValue(path, out Object cached) && cached != null && type.IsInstanceOfType(cached)) return cached;
			string root = EngineHost.ResourcesRoot;
			if (root == null) return null;
			string full = Path.Combine(root, path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null) return null;
			Object asset = LoadAsset(file, type);
			if (asset != null) s_cache[path] = asset;
			return asset;
		}

		/// <summary>Reads one asset file (also used by AssetBundle for folder bundles).</summary>
		internal static Object LoadAsset(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			// A .jpg or .jpeg gives a 2 by 2 texture here, because Texture2D.LoadImage reads a
			// size only from a PNG header. Unity imports the real image size.
			if (ext == ".png" || ext == ".jpg" || ext == ".jpeg") return Texture2D.FromFile(file);
			byte[] bytes = File.ReadAllBytes(file);
			if (ext == ".json")
			{
				Type so = typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject) ? type : null;
				if (so == null)
				{
					string text = Encoding.UTF8.GetString(bytes);
					try
					{
						using (JsonDocument doc = JsonDocument.Parse(text))
							if (doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$type", out JsonElement t)) so = Engine.FindType(t.GetString());
					}
					catch (JsonException) { }
					if (so == null)
					{
						Type byName = Engine.FindType(name);
						if (byName != null && typeof(ScriptableObject).IsAssignableFrom(byName)) so = byName;
					}
				}
				if (so != null)
				{
					ScriptableObject data = JsonAssets.Read(Encoding.UTF8.GetString(bytes), so);
					data.name = name;
					return data;
				}
			}
			return new TextAsset(bytes) { name = name };
		}
	}

	/// <summary>Fills engine objects and serializable classes from JSON: public and [SerializeField] fields, names case-insensitive.</summary>
	internal static class JsonAssets
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
		{
			IncludeFields = true, PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() },
			NumberHandling = JsonNumberHandling.AllowReadingFromString, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true
		};

		internal static ScriptableObject Read(string json, Type type)
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				Populate(so, doc.RootElement);
				Messages.Call(so, "Awake", null);
				Messages.Call(so, "OnEnable", null);
				return so;
			}
		}

		internal static void Populate(object target, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			for (Type t = target.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Placeholders.IsSerialized(f)) continue;
					JsonProperty p = json.EnumerateObject().FirstOrDefault(x => string.Equals(x.Name, f.Name, StringComparison.OrdinalIgnoreCase));
					if (p.Value.ValueKind == JsonValueKind.Undefined) continue;
					f.SetValue(target, Value(p.Value, f.FieldType));
				}
		}

		private static object Value(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (typeof(Object).IsAssignableFrom(type)) return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), type) : null;
			if (type.IsArray && e.ValueKind == JsonValueKind.Array)
			{
				JsonElement[] items = e.EnumerateArray().ToArray();
				Array arr = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++) arr.SetValue(Value(items[i], type.GetElementType()), i);
				return arr;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && e.ValueKind == JsonValueKind.Array)
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Value(item, type.GetGenericArguments()[0]));
				return list;
			}
			if (!type.IsPrimitive && !type.IsEnum && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && e.ValueKind == JsonValueKind.Object)
			{
				object o = type.IsValueType ? Activator.CreateInstance(type) : (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
				Populate(o, e);
				return o;
			}
			return JsonSerializer.Deserialize(e.GetRawText(), type, Options);
		}
	}

	/// <summary>A text or binary file from Resources.</summary>
	public class TextAsset : Object
	{
		private readonly byte[] _bytes;
		public TextAsset() : this(new byte[0]) { }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public byte[] bytes { get { return _bytes; } }
		public override string ToString() { return text; }
	}

	/// <summary>A data asset; Resources reads it from JSON.</summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			Messages.Call(so, "Awake", null);
			Messages.Call(so, "OnEnable", null);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
