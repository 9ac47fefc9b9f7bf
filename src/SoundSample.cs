using UnityEngine;

/// <summary>
/// One looping sound of a character (the hero's running steps): its AudioSource, its volume, play
/// and stop.
/// </summary>
public class SoundSample : MonoBehaviour
{
	private AudioSource _source;

	public AudioSource Source
	{
		get
		{
			if (_source == null)
			{
				_source = GetComponent<AudioSource>();
				if (_source == null)
					_source = gameObject.AddComponent<AudioSource>();
			}
			return _source;
		}
	}

	public float Volume
	{
		get { return Source.volume; }
		set { Source.volume = value; }
	}

	public void Play()
	{
		if (!Source.isPlaying)
			Source.Play();
	}

	public void Stop()
	{
		Source.Stop();
	}
}
