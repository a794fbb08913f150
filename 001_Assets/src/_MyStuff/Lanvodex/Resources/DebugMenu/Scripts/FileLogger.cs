using UnityEngine;
using System;
using System.IO;



/// <summary>
/// Writes debug messages to log files on the device.
/// </summary>
public static class FileLogger
{

	private const string LOG_FILE_EXTENSION = ".txt";
	private const string LOG_FILE_PREV_EXTENSION = "Prev.txt";
	private const string SAVE_KEY_IS_ENABLED = "CyleBex::FileLogger::IsEnabled";
	private const string DEFAULT_FILE_NAME = "CyleBex.FileLog";



	/// <summary>
	/// Whether file logging is switched on. Stored in the player preferences.
	/// </summary>
	public static bool IsEnabled
	{
		// With no stored preference, logging counts as enabled.
		get { return PlayerPrefs.GetInt(SAVE_KEY_IS_ENABLED, 1) == 1; }
		set { PlayerPrefs.SetInt(SAVE_KEY_IS_ENABLED, value ? 1 : 0); }
	}

	/// <summary>
	/// The directory that log files are written to on the current platform.
	/// </summary>
	public static string LogPath
	{
		get {
			string sub_directory = string.Empty;
			// Unit test runs write into a UnitTests subfolder.
			if (UnitTest.UnitTestManager.IsUnitTestingActive) {
				sub_directory = "UnitTests/";
			}

			if (Application.platform == RuntimePlatform.Android) {
				return "/sdcard/DalraTec/" + Application.productName + "/" + sub_directory;
			}

			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return Application.persistentDataPath + "/" + sub_directory;
			}

			// On other platforms the path is relative to the working directory.
			return string.Empty + sub_directory;
		}
	}



	/// <summary>
	/// Appends a timestamped message to the given log file.
	/// </summary>
	/// <param name="message">Message to write.</param>
	/// <param name="file_type">Name of the log file, without extension.</param>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void log(string message, string file_type = DEFAULT_FILE_NAME)
	{
		if (!IsEnabled) {
			return;
		}

		// On Android, nothing is written without write permission.
		if (Application.platform == RuntimePlatform.Android && !DeviceUtilities.is_permission_granted(CyleBex.NativeUtilities.AndroidDangerousPermissions.WRITE_EXTERNAL_STORAGE)) {
			return;
		}

		try {
			// An empty path means the working directory, so there is nothing to create.
			if (!string.IsNullOrEmpty(LogPath) && !Directory.Exists(LogPath)) {
				Directory.CreateDirectory(LogPath);
			}

			using (StreamWriter writer = new StreamWriter(LogPath + file_type + LOG_FILE_EXTENSION, true)) {
				// Each entry is "[timestamp]  message" followed by a blank line.
				message = string.Format("[{0}]  {1}\n\n", DateTime.Now.ToString("G"), message);
				writer.Write(message);
			}
		} catch (Exception) {
		}
	}

	/// <summary>
	/// Moves the current log file to the previous log file, replacing the old one.
	/// </summary>
	/// <param name="file_type">Name of the log file, without extension.</param>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void rotate_log(string file_type = DEFAULT_FILE_NAME)
	{
		// Rotation runs whether or not IsEnabled is set.
		if (Application.platform == RuntimePlatform.Android && !DeviceUtilities.is_permission_granted(CyleBex.NativeUtilities.AndroidDangerousPermissions.WRITE_EXTERNAL_STORAGE)) {
			return;
		}

		string current_path = LogPath + file_type + LOG_FILE_EXTENSION;
		string previous_path = LogPath + file_type + LOG_FILE_PREV_EXTENSION;

		try {
			// The old previous file is deleted first because File.Move fails when the destination
			// exists. For example, "CyleBex.FileLog.txt" becomes "CyleBex.FileLogPrev.txt".
			if (File.Exists(previous_path)) {
				File.Delete(previous_path);
			}

			if (File.Exists(current_path)) {
				File.Move(current_path, previous_path);
			}
		} catch (Exception) {
		}
	}
}
