// Stand-in for the studio's Facebook wrapper. Nobody is signed in and nothing leaves the machine:
// a command runs for a frame, is refused, and calls its completion delegate.
using System.Collections;
using UnityEngine;

/// <summary>
/// Facebook session and commands (run as coroutines).
/// </summary>
public static class SellariaFacebookWrapper
{
	public delegate void ExecutionCompleteDelegate();

	/// <summary>
	/// A Facebook request; Execute is started with StartCoroutine.
	/// </summary>
	public class FB_Command
	{
		private readonly string _name;

		internal FB_Command(string name)
		{
			_name = name;
		}

		public IEnumerator Execute(ExecutionCompleteDelegate onComplete)
		{
			yield return null;
			Debug.Log("Facebook stand-in: " + _name + " refused (not signed in)");
			if (onComplete != null)
				onComplete();
		}
	}

	/// <summary>
	/// Posts a score; its text is set in the static fields before Execute.
	/// </summary>
	public class FB_Command_PostScore : FB_Command
	{
		public static string Title;
		public static string Message;
		public static string Link;

		internal FB_Command_PostScore() : base("PostScore")
		{
		}
	}

	public static readonly FB_Command CommandLoginAndAuthorizePublish = new FB_Command("LoginAndAuthorizePublish");
	public static readonly FB_Command_PostScore CommandPostScore = new FB_Command_PostScore();

	/// <summary>
	/// Whether a player is signed in: never here.
	/// </summary>
	public static bool isSessionValid()
	{
		return false;
	}

	/// <summary>
	/// Ends the session (there is none).
	/// </summary>
	public static void Logout()
	{
	}
}
