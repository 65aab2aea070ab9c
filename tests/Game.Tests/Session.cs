using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>
/// The game as the host starts it: the server stand-in on a free loopback port, the engine stand-in
/// in this process, the first scene (GalleTecLogo unless given, as the host's argument); commands as
/// the host reads them. Output holds what the game and the server printed.
/// </summary>
public sealed class Session : IDisposable
{
	public readonly Player Player;
	public readonly StringWriter Output = new StringWriter();
	readonly GameServer.Server server;
	readonly TextWriter console = Console.Out;

	public Session(string scenario = null, string firstScene = "GalleTecLogo")
	{
		Engine.Boot();
		Console.SetOut(Output);
		string data = Path.Combine(Engine.Root, "stubs", "GameServer", "data");
		string[] dirs = scenario == null ? new[] { data } : new[] { Path.Combine(Engine.Root, "stubs", "GameServer", "scenarios", scenario), data };
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new GameServer.Server(port, dirs);
		server.Start();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.BaseUrl);
		Player = new Player(Path.Combine(Engine.Root, "Resources"), Engine.DataDir);
		Player.LoadScene(firstScene);
	}

	/// <summary>Runs host commands, one a line.</summary>
	public void Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			Output.WriteLine("> " + command);
			Player.Command(command, Output);
		}
	}

	/// <summary>What show prints under path, one line an object.</summary>
	public string Show(string path = "") => string.Join("\n", Player.Show(path));

	/// <summary>From the first scene to the lobby: sign in, log in, download, load.</summary>
	public void ToLobby()
	{
		Do("wait 6", "tap " + Title + "touchButton_Obj", "wait 5", "tap " + Title + "touchButton_Obj", "wait 5",
			"tap MainCamera/Canvas/Popup/Popup_CommonMessage/right_Button", "wait 20");
		Assert.Contains("GameLobby_Top/name_Text  \"Tester\"", Show("MainCamera/Canvas/Top/GameLobby_Top"));
	}

	public const string Title = "MainCamera/Canvas/Main/Title_Main/";

	public void Dispose()
	{
		Console.SetOut(console);
		server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}
}
