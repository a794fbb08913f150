/*
 * Collects error and warning log messages, appends them to a log file and, in debug builds, shows
 * them one at a time in a scrollable overlay at the bottom of the screen. Messages come from
 * Unity's log callback and, outside the editor, from DebugManager.OnLogEvent. Both paths filter
 * and then call debug_display_error(LogLevel, string), which writes the file, adds to the list and
 * refreshes the shown text. Instance only finds or spawns the prefab, so initialize has to run
 * before anything is captured. Dismissing is gated by a per-level delay.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// Shows logged errors and warnings as an on-screen overlay and appends them to a log file on the device.
/// </summary>
public class ErrorDisplay : MonoBehaviour 
{

	public const string ASSET_FILE_NAME = "DebugManagerErrorDisplay";
	public const string ASSET_DIRECTORY_PATH = "Assets/Resources/";
	public const string ASSET_FILE_PATH = "Assets/Resources/DebugManagerErrorDisplay.prefab";
	public const string LOG_FILE_NAME = "GCErrorDisplay_Log.txt";
	private const string DISMISSABLE_DELAY_COROUTINE_NAME = "ErrorDisplayDismissable";
	/// <summary>
	/// OnGUI scales this height-to-width ratio by the screen width, giving 168.75 px on a screen
	/// 1080 wide.
	/// </summary>
	private const float BANNER_HEIGHT = 80f;
	private const float BANNER_WIDTH = 512f;
	/// <summary>
	/// The font size is this factor times the larger screen side, floored: 1920 * 0.019 = 36.48
	/// gives 36.
	/// </summary>
	private const float FONT_SIZE_PER_PIXEL = 0.019f;



	private static ErrorDisplay s_instance = null;
	[SerializeField]
	private string[] m_whitelist;
	[SerializeField]
	private bool m_pause_editor_on_error;
	[SerializeField]
	private bool m_show_warnings;
	[SerializeField]
	private bool m_pause_editor_on_warning;
	private Texture2D m_warning_background;
	private Texture2D m_error_background;
	private Rect m_text_rect;
	private bool m_display_dismissable;
	private GUISkin m_scrollview_gui_skin;
	private float m_scrollbar_size;
	private int m_current_text_index;
	/// <summary>
	/// When set, newly added messages do not move the shown index.
	/// </summary>
	private bool m_index_locked;
	private Rect m_arrow_rect;
	private GUIStyle m_arrow_style;
	[SerializeField]
	private Color m_text_color = Color.white;
	/// <summary>
	/// A negative delay makes the coroutine exit without setting m_display_dismissable, so errors
	/// stay undismissable unless another message's delay runs out.
	/// </summary>
	[SerializeField]
	private float m_error_dismissable_delay = -1f;
	[SerializeField]
	private Color m_error_background_color = new Color(1f, 0f, 0f, 0.78f);
	[SerializeField]
	private float m_warning_dismissable_delay = 1f;
	[SerializeField]
	private Color m_warning_background_color = new Color(1f, 0.686f, 0f, 0.78f);
	[SerializeField]
	private bool m_output_to_file = true;
	/// <summary>
	/// Level of the message now shown, or LogNone when the list is empty; it picks the background
	/// color, the dismiss delay and the editor pause.
	/// </summary>
	private LogLevel m_error_log_level = LogLevel.LogNone;
	private GUIStyle m_gui_style = new GUIStyle();
	private Vector2 m_scrollview_current_position = Vector2.zero;
	private List<ErrorDisplayValue> m_text_strings = new List<ErrorDisplayValue>();
	private string m_current_text = string.Empty;



	/// <summary>
	/// A single message held by the display together with its log level.
	/// </summary>
	private struct ErrorDisplayValue
	{
		public string Text;
		public LogLevel Level;

		public ErrorDisplayValue(string text, LogLevel level)
		{
			Text = text;
			Level = level;
		}
	}



	/// <summary>
	/// Full path of the file that displayed messages are written to.
	/// </summary>
	public static string SaveFilePath
	{
		get { return SaveFileDirectory + "/" + SaveFileName; }
	}

	static string SaveFileDirectory
	{
		// Evaluated on every access, so once write permission is granted, later writes go to
		// external storage.
		get {
			if (DeviceUtilities.is_permission_granted(CyleBex.NativeUtilities.AndroidDangerousPermissions.WRITE_EXTERNAL_STORAGE)) {
				return DeviceUtilities.get_external_storage_path();
			}
			return DeviceUtilities.get_internal_storage_path();
		}
	}

	static string SaveFileName
	{
		get { return LOG_FILE_NAME; }
	}

	/// <summary>
	/// Singleton accessor.
	/// </summary>
	public static ErrorDisplay Instance
	{
		get {
			// Reuses an object already in the scene with the prefab's name, otherwise instantiates
			// the prefab from Resources and renames it so later Find calls match. initialize is
			// not called here.
			if (s_instance == null) {
				GameObject game_object = GameObject.Find(ASSET_FILE_NAME);
				if (game_object == null) {
					UnityEngine.Object prefab = Resources.Load(ASSET_FILE_NAME);
					game_object = Instantiate(prefab) as GameObject;
					game_object.name = ASSET_FILE_NAME;
				}
				s_instance = game_object.GetComponent<ErrorDisplay>();
				DontDestroyOnLoad(game_object);
			}
			return s_instance;
		}
	}



	/// <summary>
	/// Sets up the display style, hooks into the log events and starts a new section in the log file.
	/// </summary>
	public void initialize()
	{
		m_gui_style.wordWrap = true;
		m_gui_style.fontSize = Mathf.FloorToInt(Math.Max(Screen.height, Screen.width) * FONT_SIZE_PER_PIXEL);
		m_gui_style.alignment = TextAnchor.LowerLeft;
		m_gui_style.normal.textColor = m_text_color;

		// In the editor, DebugManager events are not subscribed and file output is forced off,
		// even if the serialized flag is set.
		Application.logMessageReceived += handle_log;
		if (!Application.isEditor) {
			DebugManager.OnLogEvent += on_debug_log_listener;
		} else {
			m_output_to_file = false;
		}

		// Screen sizes are ints, so these divide as integers: 1920 / 9 gives an arrow button width
		// of 213.
		m_arrow_rect = new Rect(0, 0, Screen.width / 9, Screen.height / 28);

		if (m_output_to_file) {
			string directory = SaveFileDirectory;
			if (!Directory.Exists(directory)) {
				Directory.CreateDirectory(directory);
			}

			// Marks the start of a session in the appended file; any write exception is swallowed.
			string header = "//===========================================================================\n" + DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString() + "\n//===========================================================================\n";
			try {
				File.AppendAllText(directory + "/" + SaveFileName, header);
			} catch (Exception) {
			}
		}
	}

	/// <summary>
	/// Returns true when the message contains any of the whitelisted texts.
	/// </summary>
	public bool is_whitelisted(string message)
	{
		// Ordinal substring match, so case matters.
		foreach (string entry in m_whitelist) {
			if (message.Contains(entry)) {
				return true;
			}
		}
		return false;
	}



	void on_debug_log_listener(LogLevel log_level, string message)
	{
		// Messages with level value 0 and debug-level messages are dropped.
		if ((int)log_level == 0 || log_level == LogLevel.LogDebug) {
			return;
		}

		if (log_level == LogLevel.LogWarning && !m_show_warnings) {
			return;
		}

		debug_display_error(log_level, message);
	}

	void handle_log(string message, string stack_trace, LogType log_type)
	{
		// Plain Log messages are dropped, and the stack trace is appended after a blank line.
		if (log_type == LogType.Log) {
			return;
		}

		if (log_type == LogType.Warning && !m_show_warnings) {
			return;
		}

		debug_display_error(log_type, message + "\n\n" + stack_trace);
	}

	void debug_display_error(LogType log_type, string error_message)
	{
		// handle_log is the only caller and already drops LogType.Log, so in practice only errors
		// and warnings arrive here.
		LogLevel log_level = LogLevel.LogError;
		switch (log_type)
		{
		case LogType.Error:
		case LogType.Assert:
		case LogType.Exception:
			log_level = LogLevel.LogError;
			break;
		case LogType.Warning:
			log_level = LogLevel.LogWarning;
			break;
		case LogType.Log:
			log_level = LogLevel.LogVerbose;
			break;
		}

		debug_display_error(log_level, error_message);
	}

	void debug_display_error(LogLevel log_level, string error_message)
	{
		if (!Application.isPlaying || log_level == LogLevel.LogNone) {
			return;
		}

		if (is_whitelisted(error_message)) {
			return;
		}

		// The file is written before the debug-build check, so messages reach the file even in
		// builds where the overlay never shows.
		if (m_output_to_file) {
			string separator = "\n\n//========================================\n\n";
			try {
				File.AppendAllText(SaveFileDirectory + "/" + SaveFileName, error_message + separator);
			} catch (Exception) {
			}
		}

		if (!UnityEngine.Debug.isDebugBuild) {
			return;
		}

		m_text_strings.Add(new ErrorDisplayValue(error_message, log_level));
		// Unlocked, the newest message is shown. Locked, the index stays put, except that the
		// first message sets it to 0.
		if (!m_index_locked) {
			m_current_text_index = m_text_strings.Count - 1;
		} else if (m_text_strings.Count == 1) {
			m_current_text_index = 0;
		}

		update_current_display_text();

		// Each message restarts the gate. The delay comes from m_error_log_level, which
		// update_current_display_text has just set to the shown message's level, so this has to
		// follow that call. Earlier coroutines keep running and can still enable dismissal sooner.
		m_display_dismissable = false;
		StartCoroutine(dismissable_delay_coroutine(m_error_log_level == LogLevel.LogError ? m_error_dismissable_delay : m_warning_dismissable_delay));

		if (Application.isEditor && m_error_log_level == LogLevel.LogWarning && m_pause_editor_on_warning || m_error_log_level == LogLevel.LogError && m_pause_editor_on_error) {
			UnityEngine.Debug.Break();
		}
	}

	void OnGUI()
	{
		if (!UnityEngine.Debug.isDebugBuild) {
			return;
		}

		if (string.IsNullOrEmpty(m_current_text)) {
			return;
		}

		if (m_gui_style == null) {
			return;
		}

		// Created here because GUI.skin can only be read during OnGUI.
		if (m_arrow_style == null) {
			m_arrow_style = new GUIStyle(GUI.skin.button);
			m_arrow_style.fontSize = m_gui_style.fontSize;
		}

		m_gui_style.normal.background = m_error_log_level == LogLevel.LogError ? get_error_background() : get_warning_background();

		// The scrollbar skin applies to this overlay only; the previous skin is restored at the
		// end.
		GUISkin previous_skin = GUI.skin;
		GUI.skin = get_scrollview_gui_skin();

		float banner_offset = 0f;
		if (AdSystem.BannerVisible && (int)AdSystem.BannerPosition == 0) {
			banner_offset = BANNER_HEIGHT / BANNER_WIDTH * Screen.width;
		}

		// Screen.height / 3 is integer division. The view is at most a third of the screen tall,
		// less for short text, plus room for the scrollbar.
		float scrollview_height = Math.Min(Screen.height / 3, m_text_rect.height) + m_scrollbar_size;
		Rect scrollview_rect = new Rect(0f, Screen.height - banner_offset - scrollview_height, Screen.width, scrollview_height);

		Rect button_rect = m_arrow_rect;
		button_rect.y = Screen.height - banner_offset - scrollview_height - button_rect.height;

		// Previous message
		string count_text;
		// The back label counts older messages and the forward label counts newer ones: with 5
		// messages at index 2 they read '2 <--' and '--> 2'. Each button is disabled at its end of
		// the list.
		if (m_text_strings.Count <= 1 || m_current_text_index == 0) {
			GUI.enabled = false;
			count_text = string.Empty;
		} else {
			count_text = m_current_text_index.ToString();
		}
		if (GUI.Button(button_rect, count_text + " <--", m_arrow_style)) {
			cycle_displayed_text(-1);
		}
		GUI.enabled = true;

		// Next message
		button_rect.x = Screen.width - button_rect.width;
		if (m_text_strings.Count <= 1 || m_current_text_index == m_text_strings.Count - 1) {
			GUI.enabled = false;
			count_text = string.Empty;
		} else {
			count_text = (m_text_strings.Count - 1 - m_current_text_index).ToString();
		}
		if (GUI.Button(button_rect, "--> " + count_text, m_arrow_style)) {
			cycle_displayed_text(1);
		}
		GUI.enabled = true;

		// Dismiss all
		GUI.enabled = m_display_dismissable;
		// Dismiss-all sits just left of the three-quarter mark and is enabled only after the delay
		// has passed.
		button_rect.x = Screen.width * 0.75f - button_rect.width;
		if (GUI.Button(button_rect, "X", m_arrow_style)) {
			dismiss_all_tapped();
		}
		GUI.enabled = true;

		// Index lock
		button_rect.x = Screen.width * 0.25f;
		// The lock toggle is half again as wide as the arrow buttons.
		button_rect.width += button_rect.width / 2f;
		m_index_locked = GUI.Toggle(button_rect, m_index_locked, m_index_locked ? "Locked" : "Unlocked", m_arrow_style);

		m_scrollview_current_position = GUI.BeginScrollView(scrollview_rect, m_scrollview_current_position, m_text_rect);
		// Tapping the message text dismisses only that message.
		if (GUI.Button(m_text_rect, m_current_text, m_gui_style)) {
			dismiss_tapped();
		}
		GUI.EndScrollView();

		GUI.skin = previous_skin;
	}

	Texture2D get_warning_background()
	{
		if (m_warning_background == null) {
			m_warning_background = make_colored_texture(m_warning_background_color);
		}
		return m_warning_background;
	}

	Texture2D get_error_background()
	{
		if (m_error_background == null) {
			m_error_background = make_colored_texture(m_error_background_color);
		}
		return m_error_background;
	}

	GUISkin get_scrollview_gui_skin()
	{
		if (m_scrollview_gui_skin == null) {
			// The scrollbar size is 5% of the smaller screen side, 54 px on 1920x1080. The skin is
			// built once and then cached.
			m_scrollbar_size = Math.Min(Screen.width * 0.05f, Screen.height * 0.05f);

			GUIStyle vertical_thumb = GUI.skin.verticalScrollbarThumb;
			vertical_thumb.fixedWidth = m_scrollbar_size;
			vertical_thumb.normal.background = make_colored_texture(Color.white);

			GUIStyle horizontal_thumb = GUI.skin.horizontalScrollbarThumb;
			horizontal_thumb.fixedHeight = m_scrollbar_size;
			horizontal_thumb.normal.background = make_colored_texture(Color.white);

			m_scrollview_gui_skin = GUI.skin;
			m_scrollview_gui_skin.verticalScrollbar.fixedWidth = m_scrollbar_size;
			m_scrollview_gui_skin.horizontalScrollbar.fixedHeight = m_scrollbar_size;
			m_scrollview_gui_skin.verticalScrollbarThumb = vertical_thumb;
			m_scrollview_gui_skin.horizontalScrollbarThumb = horizontal_thumb;
		}
		return m_scrollview_gui_skin;
	}

	Texture2D make_colored_texture(Color color)
	{
		Color[] colors = new Color[4];
		for (int i = 0; i < colors.Length; ++i) colors[i] = color;

		Texture2D texture = new Texture2D(2, 2);
		texture.SetPixels(colors);
		texture.Apply();

		return texture;
	}

	/// <summary>
	/// Sets the dismissable flag after the given number of seconds; a negative value exits without
	/// setting it.
	/// </summary>
	IEnumerator dismissable_delay_coroutine(float seconds)
	{
		if (seconds < 0f) {
			yield break;
		}

		yield return new WaitForSeconds(seconds);
		m_display_dismissable = true;
	}

	void dismiss_tapped()
	{
		if (!m_display_dismissable) {
			return;
		}

		m_text_strings.RemoveAt(m_current_text_index);
		// Removing the only message leaves the index at -1; update_current_display_text clamps it
		// back to 0 and clears the text.
		m_current_text_index = Math.Min(m_current_text_index, m_text_strings.Count - 1);
		update_current_display_text();
		m_scrollview_current_position = Vector2.zero;
	}

	void dismiss_all_tapped()
	{
		if (!m_display_dismissable) {
			return;
		}

		m_text_strings.Clear();
		m_current_text_index = 0;
		update_current_display_text();
		m_scrollview_current_position = Vector2.zero;
	}

	void cycle_displayed_text(int index_shift)
	{
		m_current_text_index += index_shift;
		// Clamped, so pressing past either end stays on the first or last message.
		m_current_text_index = Math.Max(0, Math.Min(m_current_text_index, m_text_strings.Count - 1));
		update_current_display_text();
	}

	void update_current_display_text()
	{
		m_current_text_index = Math.Max(0, Math.Min(m_current_text_index, m_text_strings.Count - 1));

		if (m_text_strings.Count == 0) {
			m_current_text = string.Empty;
			m_error_log_level = LogLevel.LogNone;
		} else {
			m_current_text = m_text_strings[m_current_text_index].Text;
			m_error_log_level = m_text_strings[m_current_text_index].Level;
			// The content rect is sized to the whole text, so the scroll view can scroll over
			// messages larger than its area.
			m_text_rect = new Rect(Vector2.zero, m_gui_style.CalcSize(new GUIContent(m_current_text)));
		}
	}
}
