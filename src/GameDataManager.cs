/*
 * Keeps a second, separately owned GameData, behind a lazily created singleton, read from and
 * written to the same XML file GameData uses. The constructor loads that file or, failing that,
 * builds and initializes a new object.
 */
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;

internal class GameDataManager
{
	private const string kSaveName = "savegamedata.xml";

	private GameData _gameData;

	public GameDataManager()
	{
        // A loaded object stays as deserialized, without Init; only the fallback runs Init, which
        // can call the static GameData.Save, and that writes GameData's own singleton rather than
        // this object.
        if(!LoadGameData())
        {
            _gameData = new GameData();
            _gameData.Init();
        }
	}

	#region Singleton
	private static GameDataManager sInstance = null;
	public GameData GameData
	{
		get
		{
			return _gameData;
		}
		set
		{
			_gameData = value;
		}
	}

	public static GameDataManager Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new GameDataManager();
			return sInstance;
		}
	}

	#endregion

	#region Public Methods

	public void ResetSaveGameData()
	{
		string path = Application.persistentDataPath + "/" + kSaveName;
		if (File.Exists(path))
		{
			File.Delete(path);
		}

		_gameData = new GameData();
		_gameData.Init();
	}

	public bool SaveGameData()
	{
		string path = Application.persistentDataPath + "/" + kSaveName;
		try
		{
			// The old file is deleted before writing, so a failed write can leave none.
			if (File.Exists(path))
			{
				File.Delete(path);
			}

			XmlSerializer serializer = new XmlSerializer(typeof(GameData));
			using (TextWriter writer = new StreamWriter(Application.persistentDataPath + "/" + kSaveName))
			{
				serializer.Serialize(writer, _gameData);
			}

			return true;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}

		return false;
	}

	public bool LoadGameData()
	{
		string path = Application.persistentDataPath + "/" + kSaveName;
		try
		{
			if (File.Exists(path))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(GameData));
				using (TextReader reader = new StreamReader(Application.persistentDataPath + "/" + kSaveName))
				{
					_gameData = (GameData)serializer.Deserialize(reader);
				}

				return true;
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}

		return false;
	}
	#endregion
}
