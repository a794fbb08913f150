// Stand-in for Unity's Component and Behaviour (UnityEngine): a part attached to a GameObject, forwarding to it; a Behaviour can be enabled and disabled.
namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_game_object;

		public GameObject gameObject
		{
			get { return m_game_object; }
		}

		public Transform transform
		{
			get { return (object)m_game_object == null ? null : m_game_object.m_transform; }
		}

		public string tag
		{
			get { return m_game_object.tag; }
		}

		internal override string get_object_name()
		{
			return (object)m_game_object == null ? m_name : m_game_object.name;
		}

		internal override void set_object_name(string value)
		{
			if ((object)m_game_object == null)
			{
				base.set_object_name(value);
				return;
			}
			m_game_object.name = value;
		}

		public bool CompareTag(string tag)
		{
			return m_game_object.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_game_object.GetComponent<T>();
		}

		public T[] GetComponents<T>()
		{
			return m_game_object.GetComponents<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_game_object.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_game_object.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool include_inactive)
		{
			return m_game_object.GetComponentsInChildren<T>(include_inactive);
		}

		public void SendMessage(string method_name, object value)
		{
			m_game_object.SendMessage(method_name, value);
		}
	}

	public partial class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				if (!m_destroyed && (object)m_game_object != null)
				{
					PlayerLoop.refresh_component(this);
				}
			}
		}

	}
}
