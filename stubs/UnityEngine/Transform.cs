// Stand-in for Unity's Transform (UnityEngine): position, rotation and scale of a GameObject, local and in the world, and its place in the hierarchy of children.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_local_position = Vector3.zero;
		internal Quaternion m_local_rotation = Quaternion.identity;
		internal Vector3 m_local_scale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return m_local_position; }
			set { m_local_position = value; }
		}

		public Quaternion localRotation
		{
			get { return m_local_rotation; }
			set { m_local_rotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_local_scale; }
			set { m_local_scale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_local_rotation.eulerAngles; }
			set { m_local_rotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_local_position : m_parent.transform_point(m_local_position); }
			set { m_local_position = (object)m_parent == null ? value : m_parent.inverse_transform_point(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { m_local_rotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		// a point given in this transform's local space, in world space
		internal Vector3 transform_point(Vector3 point)
		{
			Vector3 in_parent = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, point);
			return (object)m_parent == null ? in_parent : m_parent.transform_point(in_parent);
		}

		// a point given in world space, in this transform's local space
		internal Vector3 inverse_transform_point(Vector3 point)
		{
			Vector3 in_parent = (object)m_parent == null ? point : m_parent.inverse_transform_point(point);
			Vector3 unrotated = Quaternion.Inverse(m_local_rotation) * (in_parent - m_local_position);
			return new Vector3(safe_divide(unrotated.x, m_local_scale.x), safe_divide(unrotated.y, m_local_scale.y), safe_divide(unrotated.z, m_local_scale.z));
		}

		private static float safe_divide(float value, float scale)
		{
			return scale == 0f ? 0f : value / scale;
		}

		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}

		public void Rotate(float x_angle, float y_angle, float z_angle)
		{
			m_local_rotation = m_local_rotation * Quaternion.Euler(x_angle, y_angle, z_angle);
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform new_parent, bool world_position_stays)
		{
			if ((object)new_parent == (object)m_parent)
			{
				return;
			}
			for (Transform ancestor = new_parent; (object)ancestor != null; ancestor = ancestor.m_parent)
			{
				if ((object)ancestor == (object)this)
				{
					Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
					return;
				}
			}
			Vector3 world_position = position;
			Quaternion world_rotation = rotation;
			Vector3 world_scale = lossyScale;
			PlayerLoop.reparent(this, new_parent);
			if (world_position_stays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 parent_scale = (object)m_parent == null ? Vector3.one : m_parent.lossyScale;
				m_local_scale = new Vector3(safe_divide(world_scale.x, parent_scale.x), safe_divide(world_scale.y, parent_scale.y), safe_divide(world_scale.z, parent_scale.z));
			}
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while ((object)current.m_parent != null)
				{
					current = current.m_parent;
				}
				return current;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count)
			{
				throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			}
			return m_children[index];
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates a copy of the children taken when the loop starts, so reparenting or
			// destroying children inside a foreach does not skip or repeat any. Unity's enumerator
			// reads the live child list by index.
			return m_children.ToArray().GetEnumerator();
		}
	}
}
