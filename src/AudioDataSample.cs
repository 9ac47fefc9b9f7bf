using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sample of the audio tree: one AudioDataSampleBehaviour of the AudioManagerConfig prefab. Its
/// AudioSource is the template that players copy (clip, loop, volume ...). It is either set in the
/// prefab, or loaded from the bundle named by BundlePath (AudioManager.LoadSample); until then the
/// players play without a clip. Each player is a 2D AudioSource on its own GameObject under the
/// group's GameObject, so it lives as long as the audio tree.
/// </summary>
public class AudioDataSample : AudioNode
{
	private AudioSource _audioSourceRef;

	private string _bundlePath;

	private GameObject _owner;

	private string _sampleName;

	/// <summary>
	/// The first player is the default one; PlayOneShot adds more when all are busy.
	/// </summary>
	private List<AudioSamplePlayer> _players = new List<AudioSamplePlayer>();

	/// <summary>
	/// The name is the last segment of the bundle path when there is one ("Audio/MU_Menu" gives
	/// "MU_Menu"), else the name of the AudioSource's GameObject.
	/// </summary>
	public AudioDataSample(AudioSource audioSourceRef, string bundlePath, GameObject owner, string path)
	{
		this._audioSourceRef = audioSourceRef;
		this._bundlePath = bundlePath;
		this._owner = owner;
		if (!string.IsNullOrEmpty(bundlePath))
		{
			this._sampleName = bundlePath.Substring(bundlePath.LastIndexOf('/') + 1);
		}
		else if (audioSourceRef != null)
		{
			this._sampleName = audioSourceRef.name;
		}
		else
		{
			AudioManager.DebugError(true, string.Format("sample in '{0}' has neither an AudioSource nor a bundle path", path));
			this._sampleName = string.Empty;
		}
	}

	public string SampleName
	{
		get
		{
			return this._sampleName;
		}
	}

	public string BundlePath
	{
		get
		{
			return this._bundlePath;
		}
	}

	/// <summary>
	/// The template AudioSource. Setting it (when its bundle has loaded) copies it into the players
	/// that already exist.
	/// </summary>
	public AudioSource AudioSourceRef
	{
		get
		{
			return this._audioSourceRef;
		}
		set
		{
			this._audioSourceRef = value;
			foreach (AudioSamplePlayer player in this._players)
			{
				player.CopyFrom(value);
			}
		}
	}

	public bool IsLoaded
	{
		get
		{
			return this._audioSourceRef != null;
		}
	}

	public AudioSamplePlayer GetOrCreateDefault2DAudioSample()
	{
		if (this._players.Count == 0)
		{
			this.CreatePlayer();
		}
		return this._players[0];
	}

	/// <summary>
	/// Restarts the default player at full volume.
	/// </summary>
	public override void Play()
	{
		this.GetOrCreateDefault2DAudioSample().Play();
	}

	/// <summary>
	/// Plays on a player that is free, so a copy still playing is not cut.
	/// </summary>
	public void PlayOneShot()
	{
		foreach (AudioSamplePlayer player in this._players)
		{
			if (!player.IsPlaying())
			{
				player.Play();
				return;
			}
		}
		this.CreatePlayer().Play();
	}

	public override void Stop()
	{
		foreach (AudioSamplePlayer player in this._players)
		{
			player.Stop();
		}
	}

	public override bool IsPlaying()
	{
		foreach (AudioSamplePlayer player in this._players)
		{
			if (player.IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	public override void TraverseStop()
	{
		this.Stop();
	}

	/// <summary>
	/// A sample from a bundle drops its players and its template; the next LoadSample brings it
	/// back. A sample set in the prefab keeps both.
	/// </summary>
	public override void TraverseUnload()
	{
		if (!string.IsNullOrEmpty(this._bundlePath))
		{
			this.TraverseDestroy();
			this._audioSourceRef = null;
		}
	}

	public override void TraverseDestroy()
	{
		foreach (AudioSamplePlayer player in this._players)
		{
			if (ManagerSingleton<AudioManager>.IsValid())
			{
				ManagerSingleton<AudioManager>.Instance.UnregisterAudioSample(player);
			}
			player.Destroy();
		}
		this._players.Clear();
	}

	public override void TraverseUpdateVolume()
	{
		foreach (AudioSamplePlayer player in this._players)
		{
			player.UpdateVolume();
		}
	}

	private AudioSamplePlayer CreatePlayer()
	{
		GameObject playerObject = new GameObject(this._sampleName);
		if (this._owner != null)
		{
			playerObject.transform.parent = this._owner.transform;
		}
		else
		{
			UnityEngine.Object.DontDestroyOnLoad(playerObject);
		}
		AudioSamplePlayer player = new AudioSamplePlayer(this, playerObject.AddComponent<AudioSource>());
		this._players.Add(player);
		ManagerSingleton<AudioManager>.Instance.RegisterAudioSample(player);
		return player;
	}
}
