// Stand-in for Unity's GameObject (UnityEngine): a named object with a Transform and components, an active state, a tag and a layer, found by name and sent messages.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_active_self = true;
		internal string m_tag = "Untagged";
		internal int m_layer;
		// the scene a root object belongs to; null for a prefab or an object still being built
		internal SceneData m_scene;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			for (int index = 0; index < components.Length; index++)
			{
				AddComponent(components[index]);
			}
		}

		internal GameObject(string name, bool place_in_scene)
		{
			m_name = name ?? "";
			m_transform = new Transform();
			m_transform.m_game_object = this;
			m_components.Add(m_transform);
			if (place_in_scene)
			{
				PlayerLoop.place_new_root(this);
			}
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_active_self; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_active_self)
				{
					return false;
				}
				Transform parent = m_transform.m_parent;
				if ((object)parent != null)
				{
					return parent.m_game_object.activeInHierarchy;
				}
				return m_scene != null;
			}
		}

		// active along the parent chain, whether or not the object is in a scene (as a prefab's children are)
		internal bool active_in_own_hierarchy
		{
			get
			{
				for (Transform current = m_transform; (object)current != null; current = current.m_parent)
				{
					if (!current.m_game_object.m_active_self)
					{
						return false;
					}
				}
				return true;
			}
		}

		internal SceneData scene_data
		{
			get { return m_transform.root.m_game_object.m_scene; }
		}

		public void SetActive(bool value)
		{
			if (m_destroyed || m_active_self == value)
			{
				return;
			}
			m_active_self = value;
			PlayerLoop.refresh_hierarchy(this);
		}

		// Unity's older form of activeInHierarchy / SetActive
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// Unity's older call: sets the active state of the object and of every object below it
		public void SetActiveRecursively(bool state)
		{
			if (m_destroyed)
			{
				return;
			}
			set_active_recursively(state);
			PlayerLoop.refresh_hierarchy(this);
		}

		private void set_active_recursively(bool state)
		{
			m_active_self = state;
			foreach (Transform child in m_transform.m_children.ToArray())
			{
				child.m_game_object.set_active_recursively(state);
			}
		}

		public string tag
		{
			get { return m_tag; }
			// This stub accepts any tag and turns null or empty into Untagged. Unity throws for a
			// tag that is not defined in the tag manager.
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison here, so an undefined tag just gives false. Unity
			// also logs an error that the tag is not defined.
			return m_tag == tag;
		}

		public int layer
		{
			get { return m_layer; }
			// Any number is stored as given here. Unity accepts only layers 0 to 31 and logs an
			// error for others.
			set { m_layer = value; }
		}

		public Component AddComponent(Type component_type)
		{
			if (m_destroyed || component_type == null)
			{
				return null;
			}
			if (!typeof(Component).IsAssignableFrom(component_type) || component_type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + component_type.Name);
				return null;
			}
			if (component_type == typeof(Transform))
			{
				return m_transform;
			}
			Component component = (Component)Activator.CreateInstance(component_type, true);
			attach(component);
			PlayerLoop.on_component_added(component);
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal void attach(Component component)
		{
			component.m_game_object = this;
			m_components.Add(component);
		}

		public Component GetComponent(Type type)
		{
			for (int index = 0; index < m_components.Count; index++)
			{
				Component component = m_components[index];
				if (!component.m_destroyed && type.IsInstanceOfType(component))
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			Component component = GetComponent(typeof(T));
			return (object)component == null ? default(T) : (T)(object)component;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> found = new List<Component>();
			collect(this, type, found);
			return found.ToArray();
		}

		public T[] GetComponents<T>()
		{
			return to_array<T>(GetComponents(typeof(T)));
		}

		public Component GetComponentInChildren(Type type, bool include_inactive)
		{
			List<Component> found = new List<Component>();
			collect_in_children(this, type, include_inactive, found, true);
			return found.Count > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool include_inactive)
		{
			Component component = GetComponentInChildren(typeof(T), include_inactive);
			return (object)component == null ? default(T) : (T)(object)component;
		}

		public Component[] GetComponentsInChildren(Type type, bool include_inactive)
		{
			List<Component> found = new List<Component>();
			collect_in_children(this, type, include_inactive, found, false);
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool include_inactive)
		{
			return to_array<T>(GetComponentsInChildren(typeof(T), include_inactive));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform current = m_transform; (object)current != null; current = current.m_parent)
			{
				if (!current.m_game_object.active_in_own_hierarchy)
				{
					continue;
				}
				Component component = current.m_game_object.GetComponent(type);
				if ((object)component != null)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			Component component = GetComponentInParent(typeof(T));
			return (object)component == null ? default(T) : (T)(object)component;
		}

		private static void collect(GameObject game_object, Type type, List<Component> found)
		{
			for (int index = 0; index < game_object.m_components.Count; index++)
			{
				Component component = game_object.m_components[index];
				if (!component.m_destroyed && type.IsInstanceOfType(component))
				{
					found.Add(component);
				}
			}
		}

		private static void collect_in_children(GameObject game_object, Type type, bool include_inactive, List<Component> found, bool first_only)
		{
			if (!include_inactive && !game_object.active_in_own_hierarchy)
			{
				return;
			}
			collect(game_object, type, found);
			if (first_only && found.Count > 0)
			{
				return;
			}
			List<Transform> children = game_object.m_transform.m_children;
			for (int index = 0; index < children.Count; index++)
			{
				collect_in_children(children[index].m_game_object, type, include_inactive, found, first_only);
				if (first_only && found.Count > 0)
				{
					return;
				}
			}
		}

		private static T[] to_array<T>(Component[] components)
		{
			T[] result = new T[components.Length];
			for (int index = 0; index < components.Length; index++)
			{
				result[index] = (T)(object)components[index];
			}
			return result;
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			foreach (GameObject game_object in PlayerLoop.objects_in_scenes(false))
			{
				if (name.IndexOf('/') < 0)
				{
					if (game_object.name == name)
					{
						return game_object;
					}
					continue;
				}
				if (matches_path(game_object, name))
				{
					return game_object;
				}
			}
			return null;
		}

		private static bool matches_path(GameObject game_object, string path)
		{
			bool rooted = path.StartsWith("/", StringComparison.Ordinal);
			string[] parts = path.Trim('/').Split('/');
			Transform current = game_object.m_transform;
			for (int index = parts.Length - 1; index >= 0; index--)
			{
				if ((object)current == null || current.name != parts[index])
				{
					return false;
				}
				current = current.m_parent;
			}
			return !rooted || (object)current == null;
		}

		public void SendMessage(string method_name)
		{
			send_message(method_name, null, false);
		}

		public void SendMessage(string method_name, object value)
		{
			send_message(method_name, value, true);
		}

		public void SendMessage(string method_name, object value, SendMessageOptions options)
		{
			send_message(method_name, value, true, options == SendMessageOptions.RequireReceiver);
		}

		internal void send_message(string method_name, object value, bool has_value, bool require_receiver = true)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component component in m_components.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if ((object)behaviour == null || behaviour.m_destroyed)
					{
						continue;
					}
					MethodInfo method = Callbacks.find_message(behaviour.GetType(), method_name, has_value);
					if (method == null)
					{
						continue;
					}
					received = true;
					object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
					Callbacks.invoke(behaviour, method, arguments);
				}
			}
			if (!received && require_receiver)
			{
				Debug.LogError("SendMessage " + method_name + " has no receiver!");
			}
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
