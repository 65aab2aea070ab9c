// The start: does the Unity player's part (settings, scene table, first scene, frames) and reads
// typed commands from standard input: wait, show, tap, type, key, quit.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string root = FindRoot();
		string resources = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? Path.Combine(root, "Resources");
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-client");
		GameServer.Server server = StartServer(root);
		Player player = new Player(resources, data);
		string first = args.Length > 0 ? args[0] : "GalleTecLogo";
		player.LoadScene(first);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (!player.Command(line, Console.Out))
				break;
		}
		server?.Stop();
		return 0;
	}

	// The server stand-in runs in this process unless GAME_SERVER_URL names one already running.
	static GameServer.Server StartServer(string root)
	{
		if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			return null;
		int port = int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out int p) ? p : 5080;
		string data = Path.Combine(root, "stubs", "GameServer", "data");
		var server = new GameServer.Server(port, GameServer.Server.Folders(data, Environment.GetEnvironmentVariable("GAME_SERVER_SCENARIO")));
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		Console.WriteLine("host: game server stand-in on " + server.BaseUrl);
		return server;
	}

	static string FindRoot()
	{
		string dir = Environment.GetEnvironmentVariable("GAME_ROOT") ?? AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir ?? Directory.GetCurrentDirectory();
	}
}
