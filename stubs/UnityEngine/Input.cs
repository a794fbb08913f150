// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode (UnityEngine): touches, mouse and keys as the host feeds them, one event a frame; a key is down for one frame and up in the next.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		/// <summary>
		/// Only these keys exist, numbered from 0. In Unity Escape is 27 and K is 107, so a stored
		/// key number means a different key there.
		/// </summary>
		Escape,
		Menu,
		K
	}

	public struct Touch
	{
		internal Vector2 m_position;
		internal Vector2 m_delta_position;
		internal TouchPhase m_phase;

		public Vector2 position
		{
			get { return m_position; }
		}

		public Vector2 deltaPosition
		{
			get { return m_delta_position; }
		}

		public TouchPhase phase
		{
			get { return m_phase; }
		}
	}

	public static class Input
	{
		private struct TouchEvent
		{
			internal TouchPhase m_phase;
			internal Vector2 m_position;
		}

		private static readonly Queue<TouchEvent> s_touch_events = new Queue<TouchEvent>();
		private static readonly List<KeyCode> s_keys_pressed = new List<KeyCode>();
		private static readonly HashSet<KeyCode> s_keys_down = new HashSet<KeyCode>();
		private static Touch[] s_touches = new Touch[0];
		private static bool s_finger_down;
		private static Vector2 s_finger_position;
		private static Vector3 s_mouse_position;
		private static bool s_mouse_up;

		internal static void reset()
		{
			s_touch_events.Clear();
			s_keys_pressed.Clear();
			s_keys_down.Clear();
			s_touches = new Touch[0];
			s_finger_down = false;
			s_finger_position = Vector2.zero;
			s_mouse_position = Vector3.zero;
			s_mouse_up = false;
		}

		internal static void queue_touch(TouchPhase phase, Vector2 position)
		{
			TouchEvent touch_event = new TouchEvent();
			touch_event.m_phase = phase;
			touch_event.m_position = position;
			s_touch_events.Enqueue(touch_event);
		}

		internal static void queue_key(KeyCode key)
		{
			s_keys_pressed.Add(key);
		}

		// at the start of a frame: what the host fed since the last one becomes this frame's input
		internal static void begin_frame()
		{
			s_keys_down.Clear();
			s_keys_down.UnionWith(s_keys_pressed);
			s_keys_pressed.Clear();

			s_mouse_up = false;
			if (s_touch_events.Count > 0)
			{
				TouchEvent touch_event = s_touch_events.Dequeue();
				Touch touch = new Touch();
				touch.m_phase = touch_event.m_phase;
				touch.m_position = touch_event.m_position;
				touch.m_delta_position = touch_event.m_phase == TouchPhase.Began ? Vector2.zero : touch_event.m_position - s_finger_position;
				s_touches = new Touch[] { touch };
				s_finger_position = touch_event.m_position;
				s_mouse_position = new Vector3(touch_event.m_position.x, touch_event.m_position.y, 0f);
				bool ending = touch_event.m_phase == TouchPhase.Ended || touch_event.m_phase == TouchPhase.Canceled;
				s_mouse_up = s_finger_down && ending;
				s_finger_down = !ending;
			}
			else if (s_finger_down)
			{
				Touch touch = new Touch();
				touch.m_phase = TouchPhase.Stationary;
				touch.m_position = s_finger_position;
				s_touches = new Touch[] { touch };
			}
			else
			{
				s_touches = new Touch[0];
			}
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_touches.Length)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			return s_touches[index];
		}

		public static Vector3 mousePosition
		{
			get { return s_mouse_position; }
		}

		public static bool GetMouseButtonUp(int button)
		{
			// This is true only for button 0 on the frame a fed touch ends. Unity reports each
			// button of the real mouse.
			return button == 0 && s_mouse_up;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keys_down.Contains(key);
		}

		public static bool GetKeyDown(string name)
		{
			KeyCode key;
			// An unknown name gives false here, while Unity throws an ArgumentException for it.
			return Enum.TryParse(name, true, out key) && GetKeyDown(key);
		}

		public static float GetAxis(string axis_name)
		{
			// no joystick, wheel or keyboard axis is stood in for: every axis rests at 0
			return 0f;
		}
	}
}
