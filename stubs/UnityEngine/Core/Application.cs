// Stand-in for Unity's UnityEngine.Application: data paths, platform (Android, the client's store build), Quit and OpenURL print a line, the log event.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public static class Application
	{
		static string dataDir;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>From EngineLoop.Configure, else the env var GAME_DATA_DIR, else ~/.local/share/game-client.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataDir == null)
				{
					string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					dataDir = !string.IsNullOrEmpty(env) ? env
						: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-client");
				}
				return dataDir;
			}
		}

		/// <summary>A StreamingAssets folder beside the Resources folder.</summary>
		public static string streamingAssetsPath
		{
			get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(EngineLoop.ResourcesDir).TrimEnd('/')), "StreamingAssets"); }
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Prints a line and sends OnApplicationQuit to the scripts; the host decides whether to stop.</summary>
		public static void Quit()
		{
			Console.Out.WriteLine("[Application] Quit");
			EngineLoop.Quit();
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("[Application] OpenURL " + url);
		}

		internal static void SetDataPath(string path) { dataDir = path; }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback handlers = logMessageReceived;
			if (handlers == null) return;
			try
			{
				handlers(condition, stackTrace, type);
			}
			catch (Exception)
			{
				// a failing log handler must not log again (Unity drops it too)
			}
		}

		internal static void Reset()
		{
			logMessageReceived = null;
			targetFrameRate = -1;
		}
	}
}
