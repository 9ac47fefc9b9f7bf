using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A character's named sounds (Jump, Impact, Brake, ... or its voice lines): each is an
/// AudioSource on a child object of that name.
/// </summary>
public class SoundBank : MonoBehaviour
{
	private Dictionary<string, AudioSource> _sounds;

	public void Play(string soundName)
	{
		if (_sounds == null)
		{
			_sounds = new Dictionary<string, AudioSource>();
			foreach (AudioSource source in GetComponentsInChildren<AudioSource>())
			{
				_sounds[source.gameObject.name] = source;
			}
		}

		AudioSource sound;
		if (_sounds.TryGetValue(soundName, out sound) && sound != null)
		{
			sound.Play();
		}
		else
		{
			Debug.Log(string.Format("SoundBank {0}: no sound named {1}\n", gameObject.name, soundName));
		}
	}
}
