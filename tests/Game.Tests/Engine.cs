using System;
using System.IO;
using UnityEngine;
using Xunit;

[CollectionDefinition("engine", DisableParallelization = true)]
public class EngineCollection { }

/// <summary>Boots the engine stand-in in-process, fresh for each test, with a data folder of its own.</summary>
public static class Engine
{
	public static readonly string Root = FindRoot();

	public static void Boot()
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		if (Directory.Exists(data))
			Directory.Delete(data, true);
		EngineLoop.Reset();
		EngineLoop.Configure(Path.Combine(Root, "Resources"), data);
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir;
	}
}
