// Stand-in for the game's server: the command line of the server program.
//   GameServer [--port N] [--data DIR] [--scenario NAME]   serve on http://127.0.0.1:N
//   GameServer encrypt <in.json> <out>                      write the text the client decrypts
// Port: --port, else GAME_SERVER_PORT, else 5080. Data: --data, else GAME_SERVER_DATA, else the
// data/ folder beside GameServer.csproj. Scenario: --scenario, else GAME_SERVER_SCENARIO; its
// folder scenarios/NAME/ (beside data/) is looked in before data/.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "encrypt")
            {
                if (args.Length != 3)
                {
                    Console.Error.WriteLine("usage: GameServer encrypt <in.json> <out>");
                    return 2;
                }
                string text = Server.Compact(File.ReadAllText(args[1]));
                string outDir = Path.GetDirectoryName(Path.GetFullPath(args[2]));
                Directory.CreateDirectory(outDir);
                File.WriteAllText(args[2], Crypto.Encrypt(text));
                Console.WriteLine("encrypted " + args[1] + " -> " + args[2]);
                return 0;
            }

            string portText = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            string dataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            string scenario = Environment.GetEnvironmentVariable("GAME_SERVER_SCENARIO");
            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--port": portText = value; i++; break;
                    case "--data": dataDir = value; i++; break;
                    case "--scenario": scenario = value; i++; break;
                    default:
                        Console.Error.WriteLine("unknown argument: " + args[i]);
                        return 2;
                }
            }

            int port = 5080;
            if (!string.IsNullOrEmpty(portText) && !int.TryParse(portText, out port))
            {
                Console.Error.WriteLine("bad port: " + portText);
                return 2;
            }
            if (string.IsNullOrEmpty(dataDir))
                dataDir = DefaultDataDir();
            dataDir = Path.GetFullPath(dataDir);

            string[] dirs = Server.Folders(dataDir, scenario);
            var server = new Server(port, dirs);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            server.Start();
            Console.WriteLine("game server on " + server.BaseUrl + " data " + string.Join(", ", dirs));
            stop.Wait();
            server.Stop();
            return 0;
        }

        // The data/ folder of the project: walk up from the program's folder to GameServer.csproj.
        private static string DefaultDataDir()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null)
            {
                if (File.Exists(Path.Combine(dir.FullName, "GameServer.csproj")))
                    return Path.Combine(dir.FullName, "data");
                dir = dir.Parent;
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "data");
        }
    }
}
