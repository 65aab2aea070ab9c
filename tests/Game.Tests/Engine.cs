using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Boot resets the static EngineLoop, so tests in this collection run one at a time.
/// </summary>
[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>Boots the engine stand-in in-process, fresh for each test, with a data folder of its own.</summary>
public static class Engine
{
	public static readonly string Root = FindRoot();

	public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	public static void Boot()
	{
		if (Directory.Exists(DataDir))
			Directory.Delete(DataDir, true);
		EngineLoop.Reset();
		EngineLoop.Configure(Path.Combine(Root, "Resources"), DataDir);
	}

	static string FindRoot()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_ROOT") ?? AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		// This is null when no folder up to the filesystem root holds Game.csproj.
		return dir;
	}
}
