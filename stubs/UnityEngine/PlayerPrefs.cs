// Stand-in for Unity's PlayerPrefs (UnityEngine): int, float and string values by key, kept in PlayerPrefs.json under Application.persistentDataPath; loaded when the player starts, written by Save() and on quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private const string FILE_NAME = "PlayerPrefs.json";

		private sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		private static readonly JsonSerializerOptions s_json_options = new JsonSerializerOptions
		{
			WriteIndented = true,
			NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals
		};
		private static Store s_store = new Store();

		private static string file_path
		{
			get { return string.IsNullOrEmpty(Application.s_persistent_data_path) ? null : Path.Combine(Application.s_persistent_data_path, FILE_NAME); }
		}

		internal static void load()
		{
			s_store = new Store();
			string path = file_path;
			if (path == null || !File.Exists(path))
			{
				return;
			}
			try
			{
				Store loaded = JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_json_options);
				if (loaded != null)
				{
					s_store.ints = loaded.ints ?? s_store.ints;
					s_store.floats = loaded.floats ?? s_store.floats;
					s_store.strings = loaded.strings ?? s_store.strings;
				}
			}
			catch (Exception exception)
			{
				Debug.LogError("PlayerPrefs could not be read from " + path + ": " + exception.Message);
			}
		}

		public static void Save()
		{
			string path = file_path;
			// With no persistent data path set, Save writes nothing and the values last only in
			// memory, while Unity's Save always writes them to its platform store.
			if (path == null)
			{
				return;
			}
			File.WriteAllText(path, JsonSerializer.Serialize(s_store, s_json_options));
		}

		private static void remove(string key)
		{
			s_store.ints.Remove(key);
			s_store.floats.Remove(key);
			s_store.strings.Remove(key);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int default_value)
		{
			int value;
			return key != null && s_store.ints.TryGetValue(key, out value) ? value : default_value;
		}

		public static void SetInt(string key, int value)
		{
			remove(key);
			s_store.ints[key] = value;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float default_value)
		{
			float value;
			return key != null && s_store.floats.TryGetValue(key, out value) ? value : default_value;
		}

		public static void SetFloat(string key, float value)
		{
			remove(key);
			s_store.floats[key] = value;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string default_value)
		{
			string value;
			return key != null && s_store.strings.TryGetValue(key, out value) ? value : default_value;
		}

		public static void SetString(string key, string value)
		{
			remove(key);
			s_store.strings[key] = value ?? "";
		}

		public static bool HasKey(string key)
		{
			return key != null && (s_store.ints.ContainsKey(key) || s_store.floats.ContainsKey(key) || s_store.strings.ContainsKey(key));
		}

		public static void DeleteKey(string key)
		{
			if (key != null)
			{
				remove(key);
			}
		}

		public static void DeleteAll()
		{
			s_store = new Store();
		}
	}
}
