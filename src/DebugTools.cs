using UnityEngine;

/// <summary>
/// Development checks: a failed assert or a warning is logged and the game goes on.
/// </summary>
public static class DebugTools
{
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			Debug.LogError("Assert failed: " + message);
		}
	}

	public static void Warning(string message)
	{
		Debug.LogWarning(message);
	}

	/// <summary>
	/// The object's path from its root, e.g. "UI/MainMenu/Button".
	/// </summary>
	public static string GetHierarchy(GameObject go)
	{
		if (go == null)
		{
			return "<null>";
		}
		string path = go.name;
		Transform parent = go.transform.parent;
		while (parent != null)
		{
			path = parent.name + "/" + path;
			parent = parent.parent;
		}
		return path;
	}
}
