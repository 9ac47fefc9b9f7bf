// The start: a console program that plays the engine's part (see README): it sets the data folder, registers the
// scene and prefab table with the engine stand-in, loads the boot scene, runs the frame loop at 30 frames a second
// of game time and takes commands, one a line, from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public const float kFrameTime = 1f / 30f;

	public static int Main(string[] args)
	{
		string data = "PlayerData";
		bool offline = false;
		string scene = "DevSplash";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else if (args[i] == "--offline")
				offline = true;
			else
				scene = args[i];
		}

		Start(data, offline, scene);
		string line;
		while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
		{
			try
			{
				if (!Commands.Run(line.Trim(), Console.Out))
					break;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("error: " + e);
			}
		}
		return 0;
	}

	/// <summary>
	/// Sets up the engine stand-in as the device would and loads the first scene (the tests start the same way).
	/// </summary>
	public static void Start(string dataFolder, bool offline, string scene)
	{
		Directory.CreateDirectory(dataFolder);
		EngineHost.PersistentDataPath = Path.GetFullPath(dataFolder);
		EngineHost.InternetReachability = offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		SceneTable.Register();
		EngineHost.LoadScene(scene);
		EngineHost.Step(kFrameTime);
	}
}
