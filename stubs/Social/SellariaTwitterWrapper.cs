// Stand-in for the studio's Twitter wrapper (used as a ManagerSingleton). Nobody is signed in and
// nothing leaves the machine: a login or a post is refused, its delegate called on the next frame.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Twitter session and posts.
/// </summary>
public class SellariaTwitterWrapper : MonoBehaviour
{
	public delegate void TwitterDelegate(bool success, string error);

	private readonly List<KeyValuePair<TwitterDelegate, string>> _refusals = new List<KeyValuePair<TwitterDelegate, string>>();

	/// <summary>
	/// Whether a player is signed in: never here.
	/// </summary>
	public bool IsLoggedIn()
	{
		return false;
	}

	/// <summary>
	/// Ends the session (there is none).
	/// </summary>
	public void Logout()
	{
	}

	/// <summary>
	/// Signs in: refused.
	/// </summary>
	public void Login(TwitterDelegate onComplete)
	{
		_refusals.Add(new KeyValuePair<TwitterDelegate, string>(onComplete, "login refused"));
	}

	/// <summary>
	/// Whether the device's own tweet sheet can be used: there is none.
	/// </summary>
	public bool CanUseTweetSheet()
	{
		return false;
	}

	/// <summary>
	/// Posts status: refused, not signed in.
	/// </summary>
	public void PostStatusUpdate(string status, TwitterDelegate onComplete)
	{
		_refusals.Add(new KeyValuePair<TwitterDelegate, string>(onComplete, "not logged in"));
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		if (_refusals.Count == 0)
			return;
		KeyValuePair<TwitterDelegate, string>[] refusals = _refusals.ToArray();
		_refusals.Clear();
		foreach (KeyValuePair<TwitterDelegate, string> refusal in refusals)
		{
			Debug.Log("Twitter stand-in: " + refusal.Value);
			if (refusal.Key != null)
				refusal.Key(false, refusal.Value);
		}
	}
}
