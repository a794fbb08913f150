// Stand-in for Unity's Debug (UnityEngine): the log, written to standard output (errors and exceptions marked "ERROR: ", warnings "WARNING: "), each message also raising Application.logMessageReceived.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Break does nothing in this stub, while in Unity it pauses the editor.
	/// </summary>
	public static class Debug
	{
		[ThreadStatic]
		private static bool s_in_log_handler;

		public static bool isDebugBuild
		{
			get { return true; }
		}

		private static void write(LogType type, string message, string stack_trace)
		{
			string prefix = "";
			if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
			{
				prefix = "ERROR: ";
			}
			else if (type == LogType.Warning)
			{
				prefix = "WARNING: ";
			}
			Console.Out.WriteLine(prefix + message);
			if (s_in_log_handler)
			{
				return;
			}
			s_in_log_handler = true;
			try
			{
				Application.raise_log_message(message, stack_trace, type);
			}
			catch (Exception exception)
			{
				Console.Out.WriteLine("ERROR: " + exception);
			}
			finally
			{
				s_in_log_handler = false;
			}
		}

		private static string text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			write(LogType.Log, text(message), "");
		}

		public static void LogFormat(string format, params object[] args)
		{
			write(LogType.Log, string.Format(format, args), "");
		}

		public static void LogWarning(object message)
		{
			write(LogType.Warning, text(message), "");
		}

		public static void LogWarning(object message, Object context)
		{
			write(LogType.Warning, text(message), "");
		}

		public static void LogError(object message)
		{
			write(LogType.Error, text(message), "");
		}

		/// <summary>
		/// The context object is ignored here, while Unity uses it to select that object when the
		/// console message is clicked.
		/// </summary>
		public static void LogError(object message, Object context)
		{
			write(LogType.Error, text(message), "");
		}

		public static void LogException(Exception exception)
		{
			string stack_trace = exception.StackTrace ?? "";
			write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, stack_trace);
			foreach (string line in stack_trace.Split('\n'))
			{
				// the game's own frames, not those of the reflection that called it
				if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("at System.Reflection.", StringComparison.Ordinal))
				{
					Console.Out.WriteLine(line.TrimEnd('\r'));
				}
			}
		}

		public static void Break()
		{
		}
	}
}
