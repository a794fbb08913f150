// Stand-in for Unity's ParticleSystem (UnityEngine): playing or not, its time and the main module's start lifetime and delay; no particles are made.
using System;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		// A value that Unity lets vary over a curve; the game reads only its constant.
		[Serializable]
		public struct MinMaxCurve
		{
			public float constant;

			public MinMaxCurve(float constant)
			{
				this.constant = constant;
			}
		}

		// A view onto the system's main settings, as in Unity: setting through it changes the system.
		public struct MainModule
		{
			private readonly ParticleSystem m_system;

			internal MainModule(ParticleSystem system)
			{
				m_system = system;
			}

			public MinMaxCurve startLifetime
			{
				get { return m_system.m_start_lifetime; }
			}

			public MinMaxCurve startDelay
			{
				get { return m_system.m_start_delay; }
			}
		}

		[SerializeField] private MinMaxCurve m_start_lifetime = new MinMaxCurve(5f);
		[SerializeField] private MinMaxCurve m_start_delay = new MinMaxCurve(0f);
		private bool m_playing;
		private float m_time;
		private float m_play_start;

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public bool isPlaying
		{
			get { return m_playing; }
		}

		// Seconds since the system started playing.
		public float time
		{
			get { return m_playing ? m_time + (Time.time - m_play_start) : m_time; }
			set
			{
				m_time = value;
				m_play_start = Time.time;
			}
		}

		public void Play()
		{
			if (m_playing)
			{
				return;
			}
			m_play_start = Time.time;
			m_playing = true;
		}

		public void Stop()
		{
			m_time = time;
			m_playing = false;
		}

		// No particles are made, so there are none to remove.
		public void Clear()
		{
		}
	}
}
