// Stand-in for the studio's native full-screen movie player. Nothing is shown: PlayMovie keeps the
// path; the end of the movie is the native callback MovieFinished, which the Host
// delivers with `send SellariaMoviePlayer MovieFinished`. A file that cannot be found ends on the
// next frame, as the native player reports a movie it cannot open.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays a movie full screen and reports its end.
/// </summary>
public class SellariaMoviePlayer : MonoBehaviour
{
	private static SellariaMoviePlayer s_instance;
	private bool _endNextFrame;

	public event Action OnMovieDidFinished;

	/// <summary>The last movie asked for, and whether it is playing.</summary>
	public static string CurrentPath { get; private set; }
	public static bool IsPlaying { get; private set; }

	public static SellariaMoviePlayer Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("SellariaMoviePlayer");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<SellariaMoviePlayer>();
			}
			return s_instance;
		}
	}

	public static bool IsValid()
	{
		return s_instance != null;
	}

	/// <summary>
	/// Starts the movie at path (a file path, or "jar:" and a file path) at volume (0..1).
	/// </summary>
	public void PlayMovie(string path, float volume)
	{
		CurrentPath = path;
		IsPlaying = true;
		string file = path != null && path.StartsWith("jar:") ? path.Substring(4) : path;
		_endNextFrame = string.IsNullOrEmpty(file) || !File.Exists(file);
		Debug.Log("SellariaMoviePlayer stand-in: playing " + path + (_endNextFrame ? " (not found)" : ""));
	}

	/// <summary>
	/// Native callback: the movie ended.
	/// </summary>
	public void MovieFinished()
	{
		_endNextFrame = false;
		IsPlaying = false;
		if (OnMovieDidFinished != null)
			OnMovieDidFinished();
	}

	private void Update()
	{
		if (_endNextFrame)
			MovieFinished();
	}
}
