/*
 * Keeps one GameSettings object for the app's lifetime and persists it as XML in the persistent
 * data folder. On init it builds defaults, overlays any saved file and pushes the volumes to the
 * audio manager without saving.
 */
using Cytera.MobileNetwork;
using System.IO;
using UnityEngine;


class SettingsManager : ManagerSingleton<SettingsManager> {

	const string kSaveName = "SavedGameSettings";

	GameSettings _gameSettings;
	public GameSettings GameSettings { get { return _gameSettings; } set { _gameSettings = value; } }

	protected override void Init() { 
		base.Init();
		
		DontDestroyOnLoad( gameObject );
		// Passing false for saving avoids rewriting the file just after loading it.
		ResetGameSettings( true, false );
	}


	public void ResetGameSettings( bool loadSettings = true, bool saveSettings = true ) {
		_gameSettings = new GameSettings( );
		
		if( loadSettings )
			Load( );

		ApplyGameSettings( saveSettings );
	}

	
	public void ApplyGameSettings( bool saveSettings = true ) {
		AudioManager.Instance.MusicVolumeFactorForSettings = _gameSettings.MusicVolume;
		AudioManager.Instance.SFXVolumeFactorForSettings = _gameSettings.SFXVolume;

		if( saveSettings )
			Save( );
	}	
	

	public void Save( ) {
		// Writes nothing when IsValid reports false.
		if( !IsValid( ) )
			return;
		
		string filePath = Application.persistentDataPath + "/" + kSaveName;

		try {
            var serializer = new System.Xml.Serialization.XmlSerializer( typeof( GameSettings ) );
		    // FileMode.Create truncates an existing file, so bytes from a longer earlier save are
		    // not left behind.
		    using (FileStream stream = new FileStream(filePath, FileMode.Create)) {
                serializer.Serialize(stream, _gameSettings);
            }
		} catch ( System.Exception e ) {
			Debug.LogException( e );
		}
	}
	
	public void Load( ) {
		string filePath = Application.persistentDataPath + "/" + kSaveName;

		// A missing file or a thrown read error leaves the current settings as they were, and
		// errors are only logged.
		try {
			if ( File.Exists(filePath) ) {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(GameSettings));
                using (FileStream stream = new FileStream(filePath, FileMode.Open)) {
                    _gameSettings = serializer.Deserialize(stream) as GameSettings;
                }
			}
		} catch ( System.Exception e ) {
			Debug.LogException( e );
		}
	}


	
	public void ResetData() {
		string filePath = Application.persistentDataPath + "/" + kSaveName;

		if ( File.Exists(filePath) ) {
			File.Delete(filePath);
		}

		// Resets only the in-memory settings, without reapplying volumes or saving.
		_gameSettings.FactoryReset( );
	}
}
