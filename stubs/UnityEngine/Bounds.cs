// Stand-in for Unity's Bounds (UnityEngine): an axis-aligned box given by its center and size.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Bounds : IEquatable<Bounds>
	{
		private Vector3 m_center;
		private Vector3 m_extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_center = center;
			m_extents = size * 0.5f;
		}

		/// <summary>
		/// Read-only in this stub, unlike Unity, where min and max can also be set, which moves
		/// that corner and keeps the other.
		/// </summary>
		public Vector3 min { get { return m_center - m_extents; } }
		public Vector3 max { get { return m_center + m_extents; } }

		public bool Intersects(Bounds other)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 other_lo = other.min;
			Vector3 other_hi = other.max;
			return lo.x <= other_hi.x && hi.x >= other_lo.x
				&& lo.y <= other_hi.y && hi.y >= other_lo.y
				&& lo.z <= other_hi.z && hi.z >= other_lo.z;
		}

		public void Encapsulate(Vector3 point)
		{
			Vector3 new_min = Vector3.Min(min, point);
			Vector3 new_max = Vector3.Max(max, point);
			m_extents = (new_max - new_min) * 0.5f;
			m_center = new_min + m_extents;
		}

		// Distance along the ray to where it enters the box, or false when it misses (a slab test).
		public bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			float t_min = float.NegativeInfinity;
			float t_max = float.PositiveInfinity;
			Vector3 lo = min;
			Vector3 hi = max;
			for (int axis = 0; axis < 3; axis++)
			{
				float origin = ray.origin[axis];
				float direction = ray.direction[axis];
				if (Math.Abs(direction) < 1e-8f)
				{
					if (origin < lo[axis] || origin > hi[axis])
					{
						return false;
					}
					continue;
				}
				float t1 = (lo[axis] - origin) / direction;
				float t2 = (hi[axis] - origin) / direction;
				if (t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
				}
				t_min = Math.Max(t_min, t1);
				t_max = Math.Min(t_max, t2);
				if (t_min > t_max)
				{
					return false;
				}
			}
			if (t_max < 0f)
			{
				return false;
			}
			distance = Math.Max(t_min, 0f);
			return true;
		}

		public bool Equals(Bounds other) { return m_center.Equals(other.m_center) && m_extents.Equals(other.m_extents); }
		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public override int GetHashCode() { return HashCode.Combine(m_center, m_extents); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", m_center, m_extents);
		}
	}
}
