// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUIStyle, GUIStyleState, GUIContent, GUISkin and TextAnchor. Nothing is drawn: each OnGUI pass records its controls for the host, and a button the host clicked returns true on the next pass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		/// <summary>
		/// Only four anchors exist, numbered from 0 here. In Unity MiddleLeft is 3 and LowerLeft is
		/// 6, so a stored number means a different anchor.
		/// </summary>
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		private const float CHARACTER_WIDTH = 0.55f;
		private const float LINE_HEIGHT = 1.25f;
		private const int DEFAULT_FONT_SIZE = 13;

		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool richText;
		public float fixedWidth;
		public float fixedHeight;

		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			normal.textColor = other.normal.textColor;
			normal.background = other.normal.background;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			richText = other.richText;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
		}

		private float font_size
		{
			get { return fontSize > 0 ? fontSize : DEFAULT_FONT_SIZE; }
		}

		private static string plain_text(GUIContent content)
		{
			return content == null || content.text == null ? "" : content.text;
		}

		// the size of the text on one line per line break, from a fixed width per character
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = plain_text(content).Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Math.Max(longest, line.Length);
			}
			float width = fixedWidth > 0f ? fixedWidth : longest * font_size * CHARACTER_WIDTH;
			float height = fixedHeight > 0f ? fixedHeight : lines.Length * font_size * LINE_HEIGHT;
			return new Vector2(width, height);
		}

		// the height of the text wrapped to that width
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0f)
			{
				return fixedHeight;
			}
			int line_count = 0;
			foreach (string line in plain_text(content).Split('\n'))
			{
				float line_width = line.Length * font_size * CHARACTER_WIDTH;
				line_count += wordWrap && width > 0f ? Math.Max(1, (int)Math.Ceiling(line_width / width)) : 1;
			}
			return line_count * font_size * LINE_HEIGHT;
		}
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle button = new GUIStyle();
		public GUIStyle verticalScrollbar = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle();
		public GUIStyle verticalScrollbarThumb = new GUIStyle();
		public GUIStyle horizontalScrollbarThumb = new GUIStyle();
	}

	public static class GUI
	{
		private static GUISkin s_default_skin;
		private static GUISkin s_skin;
		private static List<string> s_controls = new List<string>();
		private static List<string> s_last_controls = new List<string>();
		private static string s_pending_click;

		internal static void reset()
		{
			s_default_skin = null;
			s_skin = null;
			s_controls = new List<string>();
			s_last_controls = new List<string>();
			s_pending_click = null;
			enabled = true;
		}

		public static bool enabled = true;

		public static GUISkin skin
		{
			get
			{
				if (!Object.is_alive(s_skin))
				{
					if (!Object.is_alive(s_default_skin))
					{
						s_default_skin = new GUISkin();
						s_default_skin.name = "GameSkin";
					}
					s_skin = s_default_skin;
				}
				return s_skin;
			}
			set { s_skin = value; }
		}

		internal static IList<string> last_controls
		{
			get { return s_last_controls.AsReadOnly(); }
		}

		internal static void begin_pass()
		{
			s_controls = new List<string>();
			enabled = true;
		}

		internal static void end_pass()
		{
			s_last_controls = s_controls;
			s_pending_click = null;
		}

		// the host's click on the control with that text, if the last pass drew one
		internal static bool click(string text)
		{
			foreach (string control in s_last_controls)
			{
				if (control.Substring(control.IndexOf(": ", StringComparison.Ordinal) + 2) == text)
				{
					s_pending_click = text;
					return true;
				}
			}
			return false;
		}

		private static bool record(string kind, string text)
		{
			text = text ?? "";
			s_controls.Add(kind + ": " + text);
			if (enabled && s_pending_click == text)
			{
				s_pending_click = null;
				return true;
			}
			return false;
		}

		public static bool Button(Rect position, string text)
		{
			return record("Button", text);
		}

		/// <summary>
		/// The style and position are ignored. Only the text is recorded, while Unity draws the
		/// button in that rect with that style.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return record("Button", text);
		}

		public static bool Toggle(Rect position, bool value, string text, GUIStyle style)
		{
			return record("Toggle", text) ? !value : value;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scroll_position, Rect view_rect)
		{
			// Returns the scroll position it was given, unchanged. Unity returns it moved by any
			// drag or wheel input in the view.
			return scroll_position;
		}

		public static void EndScrollView()
		{
		}
	}
}
