/*
 * Central audio singleton: it loads an AudioManagerData asset from Resources, clones it and keeps
 * handles on the Music, SFX and SFX/Game nodes of its node tree. Volume works in two layers. Node
 * volumes (settings, pause, external music player) are set at once by UpdateVolumes. A master
 * root-node volume (app state, tutorial pause, ad) is faded by Update toward its target in real
 * time, after a delay when resuming. One current music track plays at a time, optionally with a
 * kept background track, and tracks queued by name start once the current one stops. Registered
 * sample players are updated every frame, and bundle-backed samples can be listed and loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : ManagerSingleton<AudioManager>
{

	/// <summary>
	/// Seconds of real time after unpausing before the root volume starts fading back in;
	/// _delayForFadeInTimer counts them, fed real-time deltas by Update.
	/// </summary>
	private const float kDelayForFadeIn = 1.25f;
	
	public string AudioManagerResourcesPath = "AudioData/AudioManagerConfig";
	
	private AudioManagerData _audioManagerData;
	
	private bool _isPaused;

	private Timer _delayForFadeInTimer = new Timer();

	private System.Collections.Generic.Queue<string> _queuedMusic = new System.Collections.Generic.Queue<string>();
	
	private AudioSamplePlayer _currentMusicSample;
	
	private AudioSamplePlayer _currentBackgroundMusicSample;
	
	private System.Collections.Generic.List<AudioSamplePlayer> _audioSamples = new System.Collections.Generic.List<AudioSamplePlayer>();
	
	/// <summary>
	/// This factor and the tutorial-pause and ad factors are multiplied into _wantedAllAudioVolume,
	/// the master target that Update fades the root node toward.
	/// </summary>
	private float _volumeFactorForAppState = 1f;
	
	private float _volumeFactorForTutorialPause = 1f;
	
	private float _volumeFactorForAd = 1f;

	/// <summary>
	/// The music-player and pause factors instead scale node volumes directly through
	/// UpdateVolumes, with no fade.
	/// </summary>
	private float _volumeFactorForMusicPlayer = 1f;

	private float _volumeFactorForPause = 1f;

	private float _wantedAllAudioVolume = 1f;
	
	/// <summary>
	/// Root volume change per real second: a full swing from 0 to 1 takes 0.5 s.
	/// </summary>
	private float _fadeAllAudioVolumeSpeed = 2f;
	
	private AudioNode _audioNodeMusic;
	
	private AudioNode _audioNodeSFX;
	
	private AudioNode _audioNodeSFXGame;

	/// <summary>
	/// Real time at the end of the previous Update, so each frame's delta ignores Time.timeScale.
	/// </summary>
	private float _lastTotalTime;

	/// <summary>
	/// IsPaused as it was when the app went to the background; it is restored on resume.
	/// </summary>
	private bool _originalPauseState;
	
	public bool IsPaused
	{
		get
		{
			return this._isPaused;
		}
		set
		{
			if (this._isPaused != value)
			{
				this._isPaused = value;
				AudioListener.pause = value;
			}
		}
	}
	
	public float MusicVolumeFactorForSettings
	{
		get
		{
			return ManagerSingleton<SettingsManager>.Instance.GameSettings.MusicVolume;
		}
		set
		{
			ManagerSingleton<SettingsManager>.Instance.GameSettings.MusicVolume = value;
			this.UpdateVolumes();
		}
	}
	
	public float SFXVolumeFactorForSettings
	{
		get
		{
			return ManagerSingleton<SettingsManager>.Instance.GameSettings.SFXVolume;
		}
		set
		{
			ManagerSingleton<SettingsManager>.Instance.GameSettings.SFXVolume = value;
			this.UpdateVolumes();
		}
	}
	
	public float VolumeFactorForAppState
	{
		get
		{
			return this._volumeFactorForAppState;
		}
		set
		{
			this._volumeFactorForAppState = value;
			this.UpdateWantedAllAudioVolume();
			// Muting snaps the root node to 0 at once; any other value is only approached by the
			// fade in Update.
			if (value == 0f)
			{
				this.AudioRootNode.Volume = value;
			}
		}
	}
	
	public float VolumeFactorForTutorialPause
	{
		get
		{
			return this._volumeFactorForTutorialPause;
		}
		set
		{
			this._volumeFactorForTutorialPause = value;
			this.UpdateWantedAllAudioVolume();
		}
	}
	
	public float VolumeFactorForAd
	{
		get
		{
			return this._volumeFactorForAd;
		}
		set
		{
			this._volumeFactorForAd = value;
			this.UpdateWantedAllAudioVolume();
		}
	}

	public float VolumeFactorForMusicPlayer
	{
		get
		{
			return this._volumeFactorForMusicPlayer;
		}
		set
		{
			this._volumeFactorForMusicPlayer = value;
			this.UpdateVolumes();
		}
	}

	public float VolumeFactorForPause
	{
		get
		{
			return this._volumeFactorForPause;
		}
		set
		{
			this._volumeFactorForPause = value;
			this.UpdateVolumes();			
		}
	}

	public AudioNode AudioRootNode
	{
		get
		{
			return this._audioManagerData.AudioRootNode;
		}
	}
	
	protected override void Init()
	{
		AudioManagerData audioManagerData = Resources.Load(this.AudioManagerResourcesPath, typeof(AudioManagerData)) as AudioManagerData;
		
		// DebugError only logs and does not return, so Init carries on after a missing asset.
		AudioManager.DebugError(audioManagerData == null, string.Format("AudioManagerData not found at path {0}", this.AudioManagerResourcesPath));
		
		// Works on an instantiated copy of the loaded asset; AudioManagerData builds its node tree
		// in Awake or on the first GetAudioNode call.
		this._audioManagerData = (AudioManagerData)UnityEngine.Object.Instantiate(audioManagerData);
		
		// Paths may use '/' because AudioManagerData treats '/' and '.' as the same separator.
		this._audioNodeMusic = this.GetAudioNode("Music");
		this._audioNodeSFX = this.GetAudioNode("SFX");
		this._audioNodeSFXGame = this.GetAudioNode("SFX/Game");
		
		//Disable volume for unsupported languages
		if (!SellariaLocalization.Instance.IsCurrentLanguageMediaSupported())
		{
			// Voice groups are muted at group level, apart from the Music, SFX and SFX/Game
			// volumes that UpdateVolumes rewrites.
			this.GetAudioGroup("SFX/Game/Mike/VO").Volume = 0f;
			this.GetAudioGroup("SFX/Game/Squishie/VO").Volume = 0f;
			this.GetAudioGroup("SFX/Game/Sulley/VO").Volume = 0f;
			this.GetAudioGroup("SFX/Game/Voices").Volume = 0f;
		}
		
		UnityEngine.Object.DontDestroyOnLoad(this._audioManagerData);
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		// Seeds the frame delta that the first Update measures from.
		this._lastTotalTime = Time.realtimeSinceStartup;

		StartCoroutine(this.CheckDeviceMusicPlayerState());
	}
	
	public void Start()
	{
	}

	public IEnumerator CheckDeviceMusicPlayerState()
	{
		while (true)
		{
			// Polls every 2 s for the rest of the manager's life. When
			// SellariaMediaDetector.IsMusicPlaying reports true, the factor becomes 0, which
			// silences only the Music node through UpdateVolumes.
			this.VolumeFactorForMusicPlayer = SellariaMediaDetector.IsMusicPlaying() ? 0f : 1f;

			yield return new WaitForSeconds(2f);
		}
	}

	private void Update()
	{
		// At most one queued track starts per frame, and only once the current track is missing or
		// stopped; clearQueue is false so the rest of the queue survives.
		if (this._queuedMusic.Count > 0)
		{
			if (this._currentMusicSample == null || !this._currentMusicSample.IsPlaying())
			{
				this.PlayMusic(this._queuedMusic.Dequeue(), 0f, false, false);
			}
		}

		// Register and Unregister must not run from inside an AudioSamplePlayer.Update, since
		// changing _audioSamples during this foreach makes the enumerator throw.
		foreach (AudioSamplePlayer audioSamplePlayer in this._audioSamples)
		{
			audioSamplePlayer.Update();
		}

		// While the resume delay runs, the root volume is held where it is; the fade toward the
		// target starts only when the timer is done.
		if (!this._delayForFadeInTimer.IsDone())
		{
			this._delayForFadeInTimer.Update(Time.realtimeSinceStartup - this._lastTotalTime);
		}
		else if (this._wantedAllAudioVolume != this.AudioRootNode.Volume)
		{
			// Step is speed times direction times real delta: root 0.2, target 1 and delta 0.1 s
			// give d = 2 × 1 × 0.1 = 0.2, so the root becomes 0.4.
			float d = this._fadeAllAudioVolumeSpeed * Mathf.Sign(this._wantedAllAudioVolume - this.AudioRootNode.Volume) * (Time.realtimeSinceStartup - this._lastTotalTime);
			// If the step would pass the target, it snaps instead: root 0.9 with d 0.2 against a
			// gap of 0.1 lands exactly on 1.
			if (Mathf.Abs(d) > Mathf.Abs(this._wantedAllAudioVolume - this.AudioRootNode.Volume))
			{
				this.AudioRootNode.Volume = this._wantedAllAudioVolume;
			}
			else
			{
				this.AudioRootNode.Volume += d;
			}
		}
		// Refreshed every frame, whether the timer is running or not, so the next delta covers one
		// frame only.
		this._lastTotalTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Copies from toCopys[index] into target; an index at or past Count copies nothing.
	/// </summary>
	public static void CopyAudioSourcesConfigs(AudioSource target, System.Collections.Generic.List<AudioSource> toCopys, int index, bool copyClip)
	{
		if (index >= toCopys.Count)
		{
			return;
		}
		AudioSource toCopy = toCopys[index];
		AudioManager.CopyAudioSourcesConfigs(toCopy, target, copyClip);
	}
	
	/// <summary>
	/// Copies playback and 3D settings, including the play position through timeSamples; the clip
	/// is replaced only when copyClip is true.
	/// </summary>
	public static void CopyAudioSourcesConfigs(AudioSource source, AudioSource target, bool copyClip)
	{
		if (copyClip)
		{
			target.clip = source.clip;
		}
		target.bypassEffects = source.bypassEffects;
		target.playOnAwake = source.playOnAwake;
		target.loop = source.loop;
		target.priority = source.priority;
		target.volume = source.volume;
		target.pitch = source.pitch;
		target.dopplerLevel = source.dopplerLevel;
		target.rolloffMode = source.rolloffMode;
		target.minDistance = source.minDistance;
		target.panLevel = source.panLevel;
		target.spread = source.spread;
		target.maxDistance = source.maxDistance;
		target.pan = source.pan;
		target.panLevel = source.panLevel;
		target.velocityUpdateMode = source.velocityUpdateMode;
		target.timeSamples = source.timeSamples;
		target.ignoreListenerVolume = source.ignoreListenerVolume;
	}

	/// <summary>
	/// A name that resolves to no sample logs through GetAudioSample and returns before the queue
	/// is cleared. Example: with track A playing, PlayMusic(B, 0.5) calls A's FadeOut(0.5) and B's
	/// FadeIn with 1 + 0.5 = 1.5 as its first argument.
	/// </summary>
	public void PlayMusic(string musicName, float delay = 0f, bool clearQueue = true, bool keepCurrentMusic = false)
    {
        AudioSamplePlayer music = ManagerSingleton<AudioManager>.Instance.GetAudioSample(musicName);

        if (music != null)
        {
            if (clearQueue)
            {
                this.ClearMusicQueue();
            }

            float extraDelay = 0f;
            // The crossfade branch only runs when a different track is still playing; replaying
            // the current sample or starting after silence adds no extra delay.
            if (music != this._currentMusicSample && this._currentMusicSample != null && this._currentMusicSample.IsPlaying())
            {
                // The playing track is kept as background instead of faded. A different background
                // track that is already playing is faded first, so only one track is referenced as
                // background.
                if (keepCurrentMusic)
                {
                    if (this._currentMusicSample != this._currentBackgroundMusicSample && this._currentBackgroundMusicSample != null && this._currentBackgroundMusicSample.IsPlaying())
                    {
                        this.FadeBackgroundMusic();
                    }

					this._currentBackgroundMusicSample = this._currentMusicSample;
                }
                else
                {
                    // Fades the background track too.
                    this.FadeMusic(true);
                }

                extraDelay = 1f;
            }

            this._currentMusicSample = music;
            this._currentMusicSample.FadeIn(extraDelay + delay, 0.5f);
        }
    }

	public void FadeMusic(bool fadeBackgroundMusic = true)
	{
		if (this._currentMusicSample != null)
		{
			this._currentMusicSample.FadeOut(0.5f);
		}
		if (fadeBackgroundMusic && this._currentBackgroundMusicSample != null)
		{
			this._currentBackgroundMusicSample.FadeOut(0.5f);
		}
	}

	public void FadeBackgroundMusic()
	{
		if (this._currentBackgroundMusicSample != null)
		{
			this._currentBackgroundMusicSample.FadeOut(0.5f);
		}
	}

	public void QueueMusic(string musicName)
    {
		this._queuedMusic.Enqueue(musicName);
    }

	public void ClearMusicQueue()
    {
		this._queuedMusic.Clear();
    }

	public AudioDataGroup GetAudioGroup(string groupFullName)
	{
		AudioNode audioNode = this.GetAudioNode(groupFullName);
		return audioNode as AudioDataGroup;
	}
	
	/// <summary>
	/// Null both for a missing path and for a path that names a group rather than a sample.
	/// </summary>
	public AudioSamplePlayer GetAudioSample(string sampleFullName)
	{
		AudioDataSample audioDataSample = this.GetAudioNode(sampleFullName) as AudioDataSample;
		if (audioDataSample == null)
		{
			Debug.Log("Could not found sample at path '" + sampleFullName + "'");
			return null;
		}
		return audioDataSample.GetOrCreateDefault2DAudioSample();
	}

	public AudioNode GetAudioNode(string fullName)
	{
		return this._audioManagerData.GetAudioNode(fullName);
	}

	/// <summary>
	/// True when a sample at or below the node at fullName comes from a bundle rather than from the
	/// build.
	/// </summary>
	public bool IsCompressed(string fullName)
	{
		List<AudioDataSample> samples = new List<AudioDataSample>();
		AudioManager.CollectSamples(this.GetAudioNode(fullName), samples);
		// A missing node yields an empty list here, and so false.
		return samples.Exists(x => !string.IsNullOrEmpty(x.BundlePath));
	}

	/// <summary>
	/// The samples at or below the node at fullName that still have to be loaded from their bundle:
	/// what a loading bar waits for. Empty when the node does not exist.
	/// </summary>
	public List<AudioDataSample> GetContextSamplesForLoadingBar(string fullName)
	{
		AudioNode node = this.GetAudioNode(fullName);
		AudioManager.DebugError(node == null, string.Format("no audio node at path {0}", fullName));
		List<AudioDataSample> samples = new List<AudioDataSample>();
		AudioManager.CollectSamples(node, samples);
		return samples.FindAll(x => !x.IsLoaded && !string.IsNullOrEmpty(x.BundlePath));
	}

	/// <summary>
	/// Loads the sample's bundle; on success the AudioSource of the bundle's prefab becomes the
	/// sample's template before onLoaded runs.
	/// </summary>
	public void LoadSample(AudioDataSample sample, BundleInfo.OnBundleLoadSucceededDelegate onLoaded, BundleInfo.OnBundleLoadFailedDelegate onFailed)
	{
		// The sample travels as custom data; if the bundle asset is not a GameObject, onLoaded
		// still runs with AudioSourceRef unchanged.
		UnityService<BundleDownloadManager>.Instance.LoadBundle(sample.BundlePath, false,
			delegate(BundleInfo bundleInfo, object customData)
			{
				GameObject prefab = bundleInfo.Asset as GameObject;
				if (prefab != null)
				{
					sample.AudioSourceRef = prefab.GetComponent<AudioSource>();
				}
				onLoaded(bundleInfo, customData);
			},
			onFailed, sample);
	}

	/// <summary>
	/// Depth-first, adding each node before its children; a null node adds nothing.
	/// </summary>
	private static void CollectSamples(AudioNode node, List<AudioDataSample> samples)
	{
		if (node == null)
		{
			return;
		}
		AudioDataSample sample = node as AudioDataSample;
		if (sample != null)
		{
			samples.Add(sample);
		}
		foreach (AudioNode child in node.Childs.Values)
		{
			AudioManager.CollectSamples(child, samples);
		}
	}

	public void RegisterAudioSample(AudioSamplePlayer sample)
	{
		this._audioSamples.Add(sample);
	}

	public void UnregisterAudioSample(AudioSamplePlayer sample)
	{
		this._audioSamples.Remove(sample);
	}

	private void UpdateVolumes()
	{
		// Example: music setting 0.8, pause factor 0.5 and player factor 1 give Music 0.4.
		// SFX/Game takes the settings and pause factors, plain SFX only the settings.
		this._audioNodeMusic.Volume = this.MusicVolumeFactorForSettings * this.VolumeFactorForPause * this.VolumeFactorForMusicPlayer;
		this._audioNodeSFXGame.Volume = this.SFXVolumeFactorForSettings * this.VolumeFactorForPause;
		this._audioNodeSFX.Volume = this.SFXVolumeFactorForSettings;
	}
	
	private void UpdateWantedAllAudioVolume()
	{
		// Example: app 1, tutorial 0.5 and ad 1 give a target of 0.5. Resetting _lastTotalTime
		// makes the next fade step cover only the time since this change.
		this._wantedAllAudioVolume = this._volumeFactorForAppState * this._volumeFactorForTutorialPause * this._volumeFactorForAd;
		this._lastTotalTime = Time.realtimeSinceStartup;
	}
	
	public void PauseAudioManager(bool pause)
	{
		// Pausing snaps the root to 0 through VolumeFactorForAppState, pauses the listener and
		// stops the delay timer. Unpausing restores the target and starts the 1.25 s delay before
		// Update fades back in.
		this.VolumeFactorForAppState = (pause ? 0f : 1f);
		this.IsPaused = pause;
		if (!pause)
		{
			this._delayForFadeInTimer.Start(kDelayForFadeIn);
		}
		else
		{
			this._delayForFadeInTimer.Stop();
		}
	}

	/// <summary>
	/// On resume the pause state from before backgrounding is reapplied, so a game that was already
	/// paused stays paused and silent.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			this._originalPauseState = this.IsPaused;
			this.PauseAudioManager(true);
		}
		else
		{
			this.PauseAudioManager(this._originalPauseState);
		}
	}

	public static void DebugError(bool condition, string message)
	{
		if (condition)
		{
			Debug.LogError(string.Format("AudioManager {0}", message));
		}
	}
	
	public bool IsSoundPlaying()
	{
		return this._audioNodeSFX.IsPlaying() || this._audioNodeSFXGame.IsPlaying();
	}
	
	public void StopAllSounds()
	{
		// Stops both SFX subtrees; music is left playing.
		this._audioNodeSFX.TraverseStop();
		this._audioNodeSFXGame.TraverseStop();
	}
	
	public void StopAllMusic()
	{
		if (this._currentMusicSample != null)
		{
			this._currentMusicSample.Stop();
		}
		if (this._currentBackgroundMusicSample != null)
		{
			this._currentBackgroundMusicSample.Stop();
		}
		// Clearing the queue keeps Update from starting the next queued track once the current one
		// stops.
		this._queuedMusic.Clear();
	}

}
