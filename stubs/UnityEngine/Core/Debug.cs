// Stand-in for Unity's UnityEngine.Debug: each log is one line on standard output ("[W] "/"[E] " for warnings/errors) and is passed to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public class Logger
	{
		public bool logEnabled = true;
	}

	public static class Debug
	{
		static readonly Logger logger = new Logger();

		public static Logger unityLogger { get { return logger; } }

		public static void Log(object message) { Write(LogType.Log, Text(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Text(message), null); }
		public static void LogError(object message) { Write(LogType.Error, Text(message), null); }

		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace ?? "";
			string where = trace.Split('\n')[0].Trim();
			// Unlike Unity's, the logged text gets the first stack frame appended in parentheses.
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (where.Length > 0 ? " (" + where + ")" : ""), trace);
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Write(LogType type, string text, string trace)
		{
			if (!logger.logEnabled) return;
			string prefix = type == LogType.Warning ? "[W] " : type == LogType.Log ? "" : "[E] ";
			// Unity keeps line breaks; here they become " | ", one output line per message.
			Console.Out.WriteLine(prefix + text.Replace("\r", "").Replace("\n", " | "));
			Console.Out.Flush();
			Application.RaiseLog(text, trace ?? "", type);
		}
	}
}
