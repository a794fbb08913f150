// Stand-in for Unity's Application (UnityEngine): the player as the Unity editor runs it (not Android), its data folders, Quit, OpenURL and the log and low-memory events; with the RuntimePlatform, NetworkReachability and LogType enums.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		WindowsEditor,
		LinuxEditor,
		IPhonePlayer,
		Android
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaLocalAreaNetwork
	}

	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stack_trace, LogType type);
		public delegate void LowMemoryCallback();

		internal static string s_persistent_data_path = "";

		public static event LogCallback logMessageReceived;
		public static event LowMemoryCallback lowMemory;

		internal static void reset(string persistent_data_path)
		{
			s_persistent_data_path = persistent_data_path;
			logMessageReceived = null;
			lowMemory = null;
		}

		public static bool isEditor
		{
			get { return true; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					return RuntimePlatform.WindowsEditor;
				}
				return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXEditor : RuntimePlatform.LinuxEditor;
			}
		}

		public static string persistentDataPath
		{
			get { return s_persistent_data_path; }
		}

		// the game's data folder: kept inside the folder the host chose, so that nothing is written elsewhere
		public static string dataPath
		{
			get { return Path.Combine(s_persistent_data_path, "Data"); }
		}

		public static string productName
		{
			get { return "Prize Claw"; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		// Unity's older name for the active scene's name
		public static string loadedLevelName
		{
			get { return SceneManagement.SceneManager.GetActiveScene().name; }
		}

		public static void Quit()
		{
			PlayerLoop.request_quit();
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}

		internal static void raise_log_message(string condition, string stack_trace, LogType type)
		{
			LogCallback handlers = logMessageReceived;
			if (handlers != null)
			{
				handlers(condition, stack_trace, type);
			}
		}
	}
}
