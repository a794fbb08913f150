// Stand-in for Unity's legacy ParticleEmitter (UnityEngine): whether it emits, and the emission and energy settings the code reads and scales; no particles are made.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		[SerializeField] private bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		[field: SerializeField] public bool emit { get; set; } = true;
		[field: SerializeField] public float minEmission { get; set; } = 50f;
		[field: SerializeField] public float maxEmission { get; set; } = 50f;
		[field: SerializeField] public float maxEnergy { get; set; } = 3f;
	}
}
