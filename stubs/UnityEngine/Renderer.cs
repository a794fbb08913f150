// Stand-in for Unity's Renderer, MeshRenderer and LineRenderer (UnityEngine): what the code sets and reads back (enabled, materials, line points and colours); nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private bool m_enabled = true;
		[SerializeField] private Material m_shared_material;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_shared_material; }
			set { m_shared_material = value; }
		}

		// The first use gives this renderer its own copy of the shared material, as in Unity; a clone of the object makes its own copy again.
		public Material material
		{
			get
			{
				if ((object)m_shared_material == null || !ReferenceEquals(m_shared_material.m_owner, this))
				{
					m_shared_material = (object)m_shared_material == null ? new Material((Shader)null) : new Material(m_shared_material);
					m_shared_material.m_owner = this;
				}
				return m_shared_material;
			}
			set
			{
				m_shared_material = value;
				if ((object)value != null)
				{
					value.m_owner = this;
				}
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] private List<Vector3> m_positions = new List<Vector3>() { Vector3.zero, new Vector3(0f, 0f, 1f) };

		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public Color endColor { get; set; } = Color.white;
		[field: SerializeField] public float startWidth { get; set; } = 1f;
		[field: SerializeField] public float endWidth { get; set; } = 1f;

		public int positionCount
		{
			get { return m_positions.Count; }
			set
			{
				while (m_positions.Count < value)
				{
					m_positions.Add(Vector3.zero);
				}
				if (value >= 0 && m_positions.Count > value)
				{
					m_positions.RemoveRange(value, m_positions.Count - value);
				}
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_positions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_positions[index] = position;
		}
	}
}
