// Stand-in for Unity's Collider and BoxCollider (UnityEngine): shapes with world bounds taken from the transform, used for triggers and raycasts; no collision response.
namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		[field: SerializeField] public bool isTrigger { get; set; }

		// The Rigidbody this collider moves with: on its own object or on a parent.
		public Rigidbody attachedRigidbody
		{
			get { return (object)gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); }
		}

		// The world-space box around the shape; a bare Collider is a point at its transform.
		public Bounds bounds
		{
			get { return compute_bounds(); }
		}

		internal virtual Bounds compute_bounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// The world box around a local box (center, size) turned, scaled and moved by the transform.
		internal Bounds world_box(Vector3 local_center, Vector3 local_size)
		{
			Transform own = transform;
			Vector3 scale = own.lossyScale;
			Quaternion rotation = own.rotation;
			Vector3 origin = own.position;
			Vector3 half = local_size * 0.5f;
			Bounds result = new Bounds(origin + rotation * Vector3.Scale(scale, local_center), Vector3.zero);
			for (int corner = 0; corner < 8; corner++)
			{
				Vector3 local = local_center + new Vector3(
					(corner & 1) == 0 ? -half.x : half.x,
					(corner & 2) == 0 ? -half.y : half.y,
					(corner & 4) == 0 ? -half.z : half.z);
				result.Encapsulate(origin + rotation * Vector3.Scale(scale, local));
			}
			return result;
		}
	}

	public class BoxCollider : Collider
	{
		[field: SerializeField] public Vector3 center { get; set; } = Vector3.zero;
		[field: SerializeField] public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds compute_bounds()
		{
			return world_box(center, size);
		}
	}
}
