// Stand-in for Unity's Ray (UnityEngine): an origin and a normalized direction.
using System.Globalization;

namespace UnityEngine
{
	public struct Ray
	{
		private Vector3 m_origin;
		private Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_origin = origin;
			m_direction = direction.normalized;
		}

		/// <summary>
		/// Read-only in this stub, unlike Unity's settable origin and direction.
		/// </summary>
		public Vector3 origin
		{
			get { return m_origin; }
		}

		public Vector3 direction
		{
			get { return m_direction; }
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_origin, m_direction);
		}
	}
}
