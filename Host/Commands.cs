// The Host's commands (wait, send, key, axis, tilt, touch, swipe, show, inspect, quit): what the device, the player's
// finger and NGUI's message dispatch would do, on the engine stand-in.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Commands
{
	/// <summary>
	/// Runs one command line; false on quit.
	/// </summary>
	public static bool Run(string line, TextWriter output)
	{
		// Words splits on whitespace but keeps a double-quoted run as one word and drops its
		// quotes. A blank line or one starting with "#" does nothing and returns true, so reading
		// goes on.
		string[] words = Words(line);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		switch (words[0])
		{
			case "wait":
				// Seconds become whole frames through Wait: "wait 1" steps 30 frames, and "wait
				// 0.01" rounds to 0 and steps none.
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "send":
				// Every word after the message name is joined back into one argument, so "send Obj
				// Msg hello world" passes the string "hello world". With no such words the message
				// is sent without an argument.
				Send(words[1], words[2], words.Length > 3 ? ParseArgument(string.Join(" ", words, 3, words.Length - 3)) : null);
				break;
			case "key":
				// The key name is parsed without regard to case. Down and up each get their own
				// frame, so code that polls the key sees the press and the release on separate
				// frames.
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				EngineHost.KeyDown(key);
				Frames(1);
				EngineHost.KeyUp(key);
				Frames(1);
				break;
			case "axis":
				// An axis name may hold spaces ("Dpad Horizontal"): the value is the last word.
				EngineHost.SetAxis(string.Join(" ", words, 1, words.Length - 2), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
				Frames(1);
				break;
			case "tilt":
				EngineHost.SetAcceleration(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)));
				Frames(1);
				break;
			case "touch":
				// A touch is a swipe from a point to itself with one move. That is begin, move and
				// end, each followed by a frame: three frames in all.
				Swipe(Point(words, 1), Point(words, 1), 1);
				break;
			case "swipe":
				// "swipe x1 y1 x2 y2" moves the finger in five steps, seven frames counting the
				// begin and the end.
				Swipe(Point(words, 1), Point(words, 3), 5);
				break;
			case "show":
				output.Write(Show());
				break;
			case "inspect":
				output.Write(Inspect(Find(words[1])));
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + words[0]);
				break;
		}
		// The result is also false when the engine asked to quit during the command's frames, so
		// the caller stops without a "quit" line. A parse error throws before this flush.
		output.Flush();
		return !EngineHost.QuitRequested;
	}

	/// <summary>
	/// The words of a command; a name with spaces goes in double quotes ("UI Root/MainMenu").
	/// </summary>
	static string[] Words(string line)
	{
		System.Collections.Generic.List<string> words = new System.Collections.Generic.List<string>();
		// Group 1 matches only a quoted run, so the line `send "UI Root/MainMenu" Open` gives the
		// words send, UI Root/MainMenu and Open.
		foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(line, "\"([^\"]*)\"|\\S+"))
			words.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Value);
		return words.ToArray();
	}

	public static void Wait(float seconds)
	{
		// A negative time gives a negative count, and Frames then steps nothing.
		Frames(Mathf.RoundToInt(seconds / Program.kFrameTime));
	}

	public static void Frames(int count)
	{
		// The loop stops early once the engine requests a quit.
		for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
			EngineHost.Step(Program.kFrameTime);
	}

	public static void Send(string objectName, string message, object argument)
	{
		GameObject target = Find(objectName);
		if (argument == null)
			target.SendMessage(message, SendMessageOptions.RequireReceiver);
		else
			target.SendMessage(message, argument, SendMessageOptions.RequireReceiver);
		Frames(1);
	}

	public static GameObject Find(string name)
	{
		// GameObject.Find only sees active objects. A name with "/" is read as a path through
		// parents.
		GameObject found = GameObject.Find(name);
		if (found == null)
			throw new ArgumentException("no active GameObject named " + name);
		return found;
	}

	static object ParseArgument(string text)
	{
		int i;
		float f;
		bool b;
		// The order matters. "3" becomes an int, not a float. "2.5" becomes a float, "true" or
		// "False" a bool, and anything else stays a string.
		if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
			return i;
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
			return f;
		if (bool.TryParse(text, out b))
			return b;
		return text;
	}

	static Vector2 Point(string[] words, int index)
	{
		return new Vector2(float.Parse(words[index], CultureInfo.InvariantCulture), float.Parse(words[index + 1], CultureInfo.InvariantCulture));
	}

	static void Swipe(Vector2 from, Vector2 to, int steps)
	{
		EngineHost.TouchBegin(from);
		Frames(1);
		for (int i = 1; i <= steps; i++)
		{
			// Move i lands at i/steps of the way. From (0,0) to (100,0) in 5 steps it goes 20, 40,
			// 60, 80 and 100, so the last move already sits on the end point.
			EngineHost.TouchMove(Vector2.Lerp(from, to, (float)i / steps));
			Frames(1);
		}
		EngineHost.TouchEnd(to);
		Frames(1);
	}

	/// <summary>
	/// The screen as text: the scene's name, then each active GameObject with what its widgets show.
	/// </summary>
	public static string Show()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene: " + Application.loadedLevelName);
		foreach (GameObject root in EngineHost.RootObjects())
			ShowObject(root.transform, 0, text);
		return text.ToString();
	}

	static void ShowObject(Transform t, int depth, StringBuilder text)
	{
		// An inactive object is skipped together with its whole subtree.
		if (!t.gameObject.activeSelf)
			return;
		text.Append(new string(' ', depth * 2)).Append(t.name);
		// A disabled label or sprite is left out. A slider always shows, with at most two
		// decimals: 0.5 gives "0.5" and 0.333 gives "0.33".
		foreach (Component c in t.GetComponents<Component>())
		{
			if (c is UILabel && ((UILabel)c).enabled)
				text.Append(" [label \"").Append(((UILabel)c).text).Append("\"]");
			else if (c is UISprite && ((UISprite)c).enabled)
				text.Append(" [sprite ").Append(((UISprite)c).spriteName).Append("]");
			else if (c is UISlider)
				text.Append(" [slider ").Append(((UISlider)c).sliderValue.ToString("0.##", CultureInfo.InvariantCulture)).Append("]");
			else if (c is UITexture && ((UITexture)c).mainTexture != null)
				text.Append(" [texture ").Append(((UITexture)c).mainTexture.name).Append("]");
		}
		text.AppendLine();
		foreach (Transform child in t)
			ShowObject(child, depth + 1, text);
	}

	/// <summary>
	/// The fields of each component of an object, as an inspector shows them.
	/// </summary>
	public static string Inspect(GameObject target)
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine(target.name + " at " + target.transform.position + (target.activeInHierarchy ? "" : " (inactive)"));
		foreach (Component c in target.GetComponents<Component>())
		{
			text.AppendLine("  " + c.GetType().Name);
			// The walk goes from the component's own class up through its bases and stops at the
			// engine's assembly, so only the game's fields are listed. DeclaredOnly lists each
			// field once, under the class that declares it.
			for (Type type = c.GetType(); type != null && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.Name.Contains("<"))
						text.AppendLine("    " + field.Name + " = " + Describe(field.GetValue(c)));
				}
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// A value as one line; an object of the game's own classes shows its fields, one level deep.
	/// </summary>
	static string Describe(object value, bool expand = true)
	{
		// This test comes before the null check. A destroyed engine object compares equal to null
		// only through UnityEngine.Object's operator, and the cast makes that operator apply. A
		// component prints as "Name (Type)".
		if (value is UnityEngine.Object)
			return (UnityEngine.Object)value == null ? "null" : ((UnityEngine.Object)value).name + (value is Component ? " (" + value.GetType().Name + ")" : "");
		if (value == null)
			return "null";
		StringBuilder items = new StringBuilder();
		// Strings are excluded although they enumerate chars. Items are described with expand
		// false, so nesting stops after one level.
		if (value is IEnumerable && !(value is string))
		{
			foreach (object item in (IEnumerable)value)
				items.Append(items.Length > 0 ? ", " : "").Append(Describe(item, false));
			return "[" + items + "]";
		}
		// Only non-enum types from GameData's assembly are expanded, as "Type {a=1, b=x}".
		// Everything else is printed with the invariant culture, so 1.5f gives "1.5".
		if (!expand || value.GetType().Assembly != typeof(GameData).Assembly || value.GetType().IsEnum)
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (!field.Name.Contains("<"))
				items.Append(items.Length > 0 ? ", " : "").Append(field.Name).Append("=").Append(Describe(field.GetValue(value), false));
		}
		return value.GetType().Name + " {" + items + "}";
	}
}
