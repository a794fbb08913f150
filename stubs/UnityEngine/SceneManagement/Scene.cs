// Stand-in for Unity's Scene and LoadSceneMode (UnityEngine.SceneManagement): a handle on a loaded (or once loaded) scene, with its name and build index.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
	}

	// what the player keeps for one scene: its root objects in order
	internal sealed class SceneData
	{
		internal int m_handle;
		internal string m_name;
		internal int m_build_index;
		internal readonly List<GameObject> m_roots = new List<GameObject>();
	}

	public struct Scene
	{
		internal readonly SceneData m_data;

		internal Scene(SceneData data)
		{
			m_data = data;
		}

		public string name
		{
			get { return m_data == null ? null : m_data.m_name; }
		}

		public string path
		{
			get { return m_data == null ? null : "Assets/Scenes/" + m_data.m_name + ".unity"; }
		}

		public int buildIndex
		{
			get { return m_data == null ? -1 : m_data.m_build_index; }
		}

		public bool IsValid()
		{
			return m_data != null;
		}

		public override bool Equals(object other)
		{
			return other is Scene && ((Scene)other).m_data == m_data;
		}

		public override int GetHashCode()
		{
			return m_data == null ? 0 : m_data.m_handle;
		}
	}
}
