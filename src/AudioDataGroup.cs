using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of the audio tree: one child GameObject of the AudioManagerConfig prefab. Its Childs hold
/// the sub-groups and the samples; Samples holds only its own samples, the variations that Play and
/// PlayOneShot choose from at random.
/// </summary>
public class AudioDataGroup : AudioNode
{
	private List<AudioDataSample> _samples = new List<AudioDataSample>();

	public List<AudioDataSample> Samples
	{
		get
		{
			return this._samples;
		}
	}

	/// <summary>
	/// Plays one of the group's own samples, chosen at random, from its start.
	/// </summary>
	public override void Play()
	{
		AudioDataSample sample = this.GetRandomSample();
		if (sample != null)
		{
			sample.Play();
		}
	}

	/// <summary>
	/// Plays one of the group's own samples, chosen at random, without cutting a copy of it that is
	/// still playing.
	/// </summary>
	public void PlayOneShot()
	{
		AudioDataSample sample = this.GetRandomSample();
		if (sample != null)
		{
			sample.PlayOneShot();
		}
	}

	private AudioDataSample GetRandomSample()
	{
		if (this._samples.Count == 0)
		{
			Debug.Log("AudioDataGroup has no sample to play");
			return null;
		}
		return this._samples[UnityEngine.Random.Range(0, this._samples.Count)];
	}
}
