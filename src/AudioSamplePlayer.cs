using System;
using UnityEngine;

/// <summary>
/// Plays one AudioDataSample on its own AudioSource, with a delayed start and fades. AudioManager
/// ticks it every frame (RegisterAudioSample). The source is heard at the template's volume times
/// the fade times the sample's volume chain up to the root. Fades and delays run on real time, so
/// they go on while Time.timeScale is 0.
/// </summary>
public class AudioSamplePlayer
{
	private AudioDataSample _sample;

	private AudioSource _audioSource;

	/// <summary>
	/// The template's own volume, which the chain and the fade scale.
	/// </summary>
	private float _baseVolume = 1f;

	private float _fadeVolume = 1f;

	/// <summary>
	/// Fade units per second: above 0 fades in up to 1, below 0 fades out and stops at 0.
	/// </summary>
	private float _fadeSpeed;

	private bool _isWaitingToStart;

	private float _delay;

	private float _lastTime;

	public AudioSamplePlayer(AudioDataSample sample, AudioSource audioSource)
	{
		this._sample = sample;
		this._audioSource = audioSource;
		this._lastTime = Time.realtimeSinceStartup;
		this.CopyFrom(sample.AudioSourceRef);
	}

	/// <summary>
	/// True while playing, and while waiting for a delayed start.
	/// </summary>
	public bool IsPlaying()
	{
		return this._isWaitingToStart || this._audioSource.isPlaying;
	}

	/// <summary>
	/// Starts from the beginning at full volume, cancelling any fade.
	/// </summary>
	public void Play()
	{
		this._isWaitingToStart = false;
		this._fadeSpeed = 0f;
		this._fadeVolume = 1f;
		this.UpdateVolume();
		this._audioSource.Play();
	}

	/// <summary>
	/// Starts after delay seconds, rising from silence to full volume over duration seconds. A player
	/// already playing is not restarted: it fades back up from where it is.
	/// </summary>
	public void FadeIn(float delay, float duration)
	{
		this._fadeSpeed = (duration > 0f) ? 1f / duration : float.MaxValue;
		this._lastTime = Time.realtimeSinceStartup;
		if (this._audioSource.isPlaying)
		{
			this._isWaitingToStart = false;
			return;
		}
		this._fadeVolume = 0f;
		this._delay = delay;
		this._isWaitingToStart = true;
		if (delay <= 0f)
		{
			this.StartPlaying();
		}
	}

	/// <summary>
	/// Lowers to silence over duration seconds, then stops. A start still waiting is cancelled.
	/// </summary>
	public void FadeOut(float duration)
	{
		if (this._isWaitingToStart)
		{
			this._isWaitingToStart = false;
			return;
		}
		if (duration <= 0f)
		{
			this.Stop();
			return;
		}
		this._fadeSpeed = -1f / duration;
		this._lastTime = Time.realtimeSinceStartup;
	}

	public void Stop()
	{
		this._isWaitingToStart = false;
		this._fadeSpeed = 0f;
		this._fadeVolume = 1f;
		this._audioSource.Stop();
	}

	public void Update()
	{
		float now = Time.realtimeSinceStartup;
		float dt = now - this._lastTime;
		this._lastTime = now;

		if (this._isWaitingToStart)
		{
			this._delay -= dt;
			if (this._delay <= 0f)
			{
				this.StartPlaying();
			}
			return;
		}

		if (this._fadeSpeed != 0f && this._audioSource.isPlaying)
		{
			// For example, a 0.5 s fade and a 0.1 s frame move the fade by 0.2.
			this._fadeVolume += this._fadeSpeed * dt;
			if (this._fadeSpeed > 0f && this._fadeVolume >= 1f)
			{
				this._fadeVolume = 1f;
				this._fadeSpeed = 0f;
			}
			else if (this._fadeSpeed < 0f && this._fadeVolume <= 0f)
			{
				this.Stop();
				return;
			}
			this.UpdateVolume();
		}
	}

	public void UpdateVolume()
	{
		this._audioSource.volume = this._baseVolume * this._fadeVolume * this._sample.GetFinalVolume();
	}

	/// <summary>
	/// Takes the template's settings and clip, kept as a 2D sound.
	/// </summary>
	public void CopyFrom(AudioSource template)
	{
		if (template != null)
		{
			AudioManager.CopyAudioSourcesConfigs(template, this._audioSource, true);
			this._baseVolume = template.volume;
		}
		this._audioSource.playOnAwake = false;
		this._audioSource.panLevel = 0f;
		this.UpdateVolume();
	}

	public void Destroy()
	{
		this.Stop();
		UnityEngine.Object.Destroy(this._audioSource.gameObject);
	}

	private void StartPlaying()
	{
		this._isWaitingToStart = false;
		this.UpdateVolume();
		this._audioSource.Play();
	}
}
