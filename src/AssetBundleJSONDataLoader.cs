using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The game's configuration object T, read once from its JSON file Resources/Data/&lt;T's name&gt;.json
/// (fields by name, case-insensitive, enums by name or number). A missing file gives T's defaults.
/// </summary>
public static class AssetBundleJSONDataLoader<T> where T : class, new()
{
	private const string kDataFolder = "Data/";

	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Load();
			}
			return _instance;
		}
	}

	private static T Load()
	{
		TextAsset file = Resources.Load(kDataFolder + typeof(T).Name) as TextAsset;
		if (file == null)
		{
			Debug.LogError("AssetBundleJSONDataLoader - no data file " + kDataFolder + typeof(T).Name);
			return new T();
		}

		JsonSerializerOptions options = new JsonSerializerOptions();
		options.IncludeFields = true;
		options.PropertyNameCaseInsensitive = true;
		options.ReadCommentHandling = JsonCommentHandling.Skip;
		options.AllowTrailingCommas = true;
		options.Converters.Add(new JsonStringEnumConverter());
		return JsonSerializer.Deserialize<T>(file.text, options);
	}
}
