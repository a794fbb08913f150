// Stand-in for Unity's Object (UnityEngine): the base of every engine object, with Unity's null for destroyed objects, Instantiate, Destroy and the Find helpers.
using System;

namespace UnityEngine
{
	public partial class Object
	{
		private static int s_next_instance_id = 1;

		internal string m_name = "";
		internal bool m_destroyed;
		internal readonly int m_instance_id;

		public Object()
		{
			// Ids here count up from 1 for every object, while Unity gives objects made at run
			// time negative instance ids.
			m_instance_id = s_next_instance_id++;
			PlayerLoop.track(this);
		}

		public string name
		{
			get { return get_object_name(); }
			set { set_object_name(value); }
		}

		internal virtual string get_object_name()
		{
			return m_name;
		}

		internal virtual void set_object_name(string value)
		{
			m_name = value ?? "";
		}

		internal static bool is_alive(Object obj)
		{
			return (object)obj != null && !obj.m_destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool a_alive = is_alive(a);
			bool b_alive = is_alive(b);
			if (!a_alive || !b_alive)
			{
				return a_alive == b_alive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object obj)
		{
			return is_alive(obj);
		}

		public override bool Equals(object other)
		{
			Object other_object = other as Object;
			if (other != null && (object)other_object == null)
			{
				return false;
			}
			return this == other_object;
		}

		public override int GetHashCode()
		{
			return m_instance_id;
		}

		public override string ToString()
		{
			if (m_destroyed)
			{
				return "null";
			}
			return name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object original)
		{
			return ObjectCloner.instantiate(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return ObjectCloner.instantiate(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)ObjectCloner.instantiate(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!is_alive(obj))
			{
				return;
			}
			PlayerLoop.destroy_later(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!is_alive(obj))
			{
				return;
			}
			PlayerLoop.destroy_now(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!is_alive(target))
			{
				return;
			}
			GameObject game_object = target as GameObject;
			Component component = target as Component;
			if ((object)component != null)
			{
				game_object = component.gameObject;
			}
			if ((object)game_object == null)
			{
				return;
			}
			if ((object)game_object.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			PlayerLoop.move_to_dont_destroy_on_load(game_object);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = PlayerLoop.find_objects(type, true);
			return found.Length > 0 ? found[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return PlayerLoop.find_objects(type, false);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return (T[])PlayerLoop.find_objects(typeof(T), false);
		}
	}
}
