// The start: does the Unity player's part (settings, scene table, first scene, frames) and reads
// typed commands from standard input: wait, show, tap, type, key, quit.
using System;
using System.IO;
using System.Linq;

public static class Program
{
	public static int Main(string[] args)
	{
		string root = FindRoot();
		string resources = Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? Path.Combine(root, "Resources");
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-client");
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
		return 0;
	}

	static string FindRoot()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		return dir ?? Directory.GetCurrentDirectory();
	}
}
