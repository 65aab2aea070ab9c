using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The game as the host starts it: the server stand-in on a free loopback port, the engine stand-in
/// in this process, the first scene (GalleTecLogo unless given, as the host's argument); commands as
/// the host reads them. Output holds what the game and the server printed. The job tests take the
/// paths and helpers below with `using static Session;`.
/// </summary>
public sealed class Session : IDisposable
{
	// Screens live under MainCamera/Canvas/<layer>/<part>; these are the layers and parts many jobs pass.
	public const string Main = "MainCamera/Canvas/Main/";
	public const string Popup = "MainCamera/Canvas/Popup/";
	public const string Toast = "MainCamera/Canvas/Toast/";
	public const string Message = Popup + "Popup_CommonMessage/";
	public const string Title = Main + "Title_Main/";
	public const string Lobby = Main + "GameLobby_Main/";
	public const string LobbyTop = "MainCamera/Canvas/Top/GameLobby_Top/";
	public const string LobbyBottom = "MainCamera/Canvas/Bottom/GameLobby_Bottom/";
	/// <summary>The back button of the top bar most screens share (Member_Top).</summary>
	public const string Back = "tap MainCamera/Canvas/Top/Equip_Top/Back_Btn";

	public readonly StringWriter Output = new StringWriter();
	Player player;
	readonly GameServer.Server server;
	readonly TextWriter console = Console.Out;

	public Session(string scenario = null, string firstScene = "GalleTecLogo")
	{
		Engine.Boot();
		Console.SetOut(Output);
		string[] dirs = GameServer.Server.Folders(Path.Combine(Engine.Root, "stubs", "GameServer", "data"), scenario);
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer.Server(port, dirs);
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		Launch(firstScene);
	}

	/// <summary>Starts the app at that scene; called again, a later start on the data the last one saved.</summary>
	public void Launch(string firstScene = "GalleTecLogo")
	{
		player = new Player(Path.Combine(Engine.Root, "Resources"), Engine.DataDir);
		player.LoadScene(firstScene);
	}

	/// <summary>Runs host commands, one a line.</summary>
	public void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Output.WriteLine("> " + command);
			player.Command(command, Output);
		}
	}

	/// <summary>What show prints under path (a trailing slash is dropped), one line an object.</summary>
	public string Show(string path = "") => string.Join("\n", player.Show(path.TrimEnd('/')));

	/// <summary>How often part occurs in what the game and the server printed.</summary>
	public int Count(string part) => Count(Output.ToString(), part);

	/// <summary>How often part occurs in text.</summary>
	public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

	/// <summary>How many lines of text name the same-named siblings name, name#2, name#3... followed by rest.</summary>
	public static int Rows(string text, string name, string rest) => Regex.Matches(text, Regex.Escape(name) + "(#[0-9]+)?" + Regex.Escape(rest)).Count;

	/// <summary>A new game (on the server scenario given) brought to the lobby.</summary>
	public static Session InLobby(string scenario = null)
	{
		var game = new Session(scenario);
		game.ToLobby();
		return game;
	}

	/// <summary>From the first scene to the lobby: sign in, log in, download, load.</summary>
	public void ToLobby()
	{
		Do("wait 6", "tap " + Title + "touchButton_Obj", "wait 5", "tap " + Title + "touchButton_Obj", "wait 5",
			"tap " + Message + "right_Button", "wait 20");
		Assert.Contains("GameLobby_Top/name_Text  \"Tester\"", Show(LobbyTop));
	}

	/// <summary>The lobby, its story button to the chapter map, the reward tip of the first visit closed.</summary>
	public static Session InStages(string scenario = null)
	{
		var game = InLobby(scenario);
		game.Do("tap " + Lobby + "story_btn", "wait 3", "tap " + Popup + "Popup_ChapterTip/close_btn", "wait 1");
		return game;
	}

	/// <summary>The lobby, its improve button to the challenge hub, then the mode's button there (none: the hub).</summary>
	public static Session InChallenge(string mode, string scenario = null)
	{
		var game = InLobby(scenario);
		game.Do("tap " + Lobby + "improve_btn", "wait 3");
		if (mode != null)
			game.Do("tap " + Main + "ImproveMenu_Main/" + mode, "wait 3");
		return game;
	}

	public void Dispose()
	{
		Console.SetOut(console);
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}
}
