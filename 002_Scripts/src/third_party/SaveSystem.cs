/*
 * Mirrors values set through this class into a tab-separated backup file, so that PlayerPrefs can
 * be refilled from it. Setters write PlayerPrefs at once and record a node under the plain key.
 * save_game_state flushes PlayerPrefs and rewrites the file from those nodes, reading each value
 * back from PlayerPrefs rather than from the node. initialize loads the file once per path and
 * fills only keys PlayerPrefs lacks, so PlayerPrefs wins on conflict. Keys and string values are
 * Base64 of their UTF-8 bytes, so tabs and newlines inside them cannot break the line format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using SaveSystemClassDef;

/// <summary>
/// The game's save layer. Values live in PlayerPrefs under their own keys, so PlayerPrefs reads what is set here and the reverse.
/// Each key set here is kept as a FileSaveNode; save_game_state writes them to a save file under Application.persistentDataPath,
/// and initialize puts back into PlayerPrefs any key of that file that PlayerPrefs lost.
/// </summary>
public static class SaveSystem
{
	private const string SAVE_FILE_NAME = "save_game.dat";

	private static Dictionary<string, FileSaveNodeBase> s_nodes = new Dictionary<string, FileSaveNodeBase>();
	private static string s_loaded_path = null;

	private static string save_file_path
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	public static void initialize()
	{
		string path = save_file_path;
		// Repeat calls return here, so save_game_state and delete_key can call initialize every
		// time without reading the file again.
		if (s_loaded_path == path)
			return;

		// On the first load, nodes stored by setters before initialize are kept and win over file
		// lines with the same key; only a change of path drops them.
		if (s_loaded_path != null)
			s_nodes.Clear();
		s_loaded_path = path;

		if (!File.Exists(path))
			return;

		// An I/O failure reading the file leaves PlayerPrefs untouched and keeps the nodes loaded
		// so far.
		try
		{
			foreach (string line in File.ReadAllLines(path))
			{
				// A bad number or bad Base64 in one line throws FormatException and skips only
				// that line.
				try
				{
					string[] parts = line.Split('\t');
					// A blank line or one with extra tabs does not split into exactly name, type
					// and value, and is skipped.
					if (parts.Length != 3)
						continue;

					string key = decode(parts[0]);
					// The first node for a key wins, whether it came from a setter or an earlier
					// line of the file.
					if (s_nodes.ContainsKey(key))
						continue;

					FileSaveNodeBase node;
					if (parts[1] == "i")
						node = new FileSaveNodeInt(parts[0], key, int.Parse(parts[2], CultureInfo.InvariantCulture));
					else if (parts[1] == "f")
						node = new FileSaveNodeFloat(parts[0], key, float.Parse(parts[2], CultureInfo.InvariantCulture));
					else
						node = new FileSaveNodeString(parts[0], key, decode(parts[2]));

					s_nodes[key] = node;
					// A value already in PlayerPrefs is never overwritten from the file.
					if (!PlayerPrefs.HasKey(key))
						node.save_to_prefs();
				}
				catch (FormatException e)
				{
					Debug.LogWarning("SaveSystem: save file line unreadable, skipped: " + e.Message);
				}
			}
		}
		catch (Exception e) when (e is FormatException || e is IOException)
		{
			Debug.LogWarning("SaveSystem: save file unreadable, PlayerPrefs kept as they are: " + e.Message);
		}
	}

	public static void save_game_state()
	{
		// Loading first puts keys that exist only in the file into s_nodes, so the rewrite below
		// keeps them.
		initialize();
		PlayerPrefs.Save();
		write_save_file();
	}

	public static void delete_all_save_data()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		s_nodes.Clear();
		if (File.Exists(save_file_path))
			File.Delete(save_file_path);
	}

	public static bool has_key(string key)
	{
		return PlayerPrefs.HasKey(key);
	}

	public static void delete_key(string key)
	{
		initialize();
		PlayerPrefs.DeleteKey(key);
		// The file is rewritten only when the key was tracked here; other PlayerPrefs keys have no
		// line to remove.
		if (s_nodes.Remove(key))
			write_save_file();
	}

	public static int get_int(string key, int default_value = 0)
	{
		return PlayerPrefs.GetInt(key, default_value);
	}

	public static void set_int(string key, int value)
	{
		store(new FileSaveNodeInt(encode(key), key, value));
	}

	public static float get_float(string key, float default_value)
	{
		return PlayerPrefs.GetFloat(key, default_value);
	}

	public static void set_float(string key, float value)
	{
		store(new FileSaveNodeFloat(encode(key), key, value));
	}

	public static bool get_bool(string key, bool default_value)
	{
		// Any non-zero stored int reads as true.
		return PlayerPrefs.GetInt(key, default_value ? 1 : 0) != 0;
	}

	public static void set_bool(string key, bool value)
	{
		set_int(key, value ? 1 : 0);
	}

	public static string get_string(string key, string default_value)
	{
		return PlayerPrefs.GetString(key, default_value);
	}

	public static void set_string(string key, string value)
	{
		store(new FileSaveNodeString(encode(key), key, value));
	}

	private static void store(FileSaveNodeBase node)
	{
		node.save_to_prefs();
		s_nodes[node.get_variable_name()] = node;
	}

	// One line per key still in PlayerPrefs: encoded name, type, value as PlayerPrefs hold it now.
	private static void write_save_file()
	{
		List<string> lines = new List<string>();
		foreach (FileSaveNodeBase node in s_nodes.Values)
		{
			string key = node.get_variable_name();
			// Keys removed from PlayerPrefs by other code are left out of the file.
			if (!PlayerPrefs.HasKey(key))
				continue;

			string value;
			if (node is FileSaveNodeInt)
				value = "i\t" + PlayerPrefs.GetInt(key).ToString(CultureInfo.InvariantCulture);
			else if (node is FileSaveNodeFloat)
				value = "f\t" + PlayerPrefs.GetFloat(key).ToString("R", CultureInfo.InvariantCulture);
			else
				value = "s\t" + encode(PlayerPrefs.GetString(key));
			// Nodes read from the file keep the encoded name from their line, and nodes from
			// setters encode their key when they are created.
			lines.Add(node.get_encoded_variable_name() + "\t" + value);
		}

		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllLines(save_file_path, lines);
	}

	private static string encode(string text)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
	}

	private static string decode(string encoded)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
	}
}
