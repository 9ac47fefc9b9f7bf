// Stand-in for the Unity engine: PlayerPrefs, kept in the JSON file PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>Small saved settings by key, written to disk on every change.</summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int> s_ints;

		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		private static Dictionary<string, int> Ints
		{
			get
			{
				if (s_ints == null)
				{
					s_ints = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
				}
				return s_ints;
			}
		}

		public static bool HasKey(string key) { return Ints.ContainsKey(key); }
		public static void SetInt(string key, int value)
		{
			Ints[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Ints));
		}

		/// <summary>Forgets the cached values; the next access reads the file again (after the data path changes).</summary>
		internal static void Reset() { s_ints = null; }
	}
}
