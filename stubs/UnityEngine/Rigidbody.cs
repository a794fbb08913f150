// Stand-in for Unity's Rigidbody (UnityEngine): velocity moved by gravity, forces and drag in Physics.simulate; kinematic bodies are left where the code puts them.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private Vector3 m_force_sum = Vector3.zero;

		[field: SerializeField] public bool isKinematic { get; set; }
		[field: SerializeField] public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; } = Vector3.zero;
		[field: SerializeField] public float mass { get; set; } = 1f;
		[field: SerializeField] public float drag { get; set; }
		[field: SerializeField] public float angularDrag { get; set; } = 0.05f;

		// A force in newtons, applied over the next physics step.
		public void AddForce(Vector3 force)
		{
			m_force_sum += force;
		}

		// One step of simple Euler integration: forces and gravity change the velocity, drag slows it, the velocity moves the body.
		internal void integrate(float dt)
		{
			Vector3 forces = m_force_sum;
			m_force_sum = Vector3.zero;
			if (isKinematic || (object)gameObject == null)
			{
				return;
			}
			Vector3 new_velocity = velocity + forces / Mathf.Max(mass, 1e-7f) * dt;
			if (useGravity)
			{
				new_velocity += Physics.gravity * dt;
			}
			new_velocity *= Mathf.Clamp01(1f - drag * dt);
			velocity = new_velocity;
			transform.position = transform.position + new_velocity * dt;
		}
	}
}
