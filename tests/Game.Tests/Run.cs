using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the Host does, on a fresh data folder, and runs the Host's commands.
/// </summary>
public abstract class Run : IDisposable
{
	protected readonly string DataFolder;

	protected Run()
	{
		DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		NewProcess();
	}

	/// <summary>
	/// What a new process of the game starts without: the engine's objects and the save loaded in memory.
	/// </summary>
	protected static void NewProcess()
	{
		EngineHost.Reset();
		EngineHost.Exceptions.Clear();
		typeof(GameData).GetField("_sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GameFlowManager.LoadingComplete();
		GameFlowManager.SetPause(false);
		GameManager.CurrentMinigame = GameManager.Minigame.ChaseArchie;
		foreach (Type type in typeof(GameData).Assembly.GetTypes())
		{
			if (type.BaseType != null && type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(UnityService<>))
				type.BaseType.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
	}

	protected void Start(string scene = "DevSplash", bool offline = false)
	{
		Program.Start(DataFolder, offline, scene);
	}

	protected static void Do(string commands)
	{
		foreach (string line in commands.Split('\n'))
			Commands.Run(line.Trim(), TextWriter.Null);
	}

	protected static string Show()
	{
		return Commands.Show();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(DataFolder))
			Directory.Delete(DataFolder, true);
	}
}
