// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): what is playing and since when; no sound is made.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// In seconds; Unity reads it from the sound file, here whoever builds the scene gives it.
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		private bool m_playing;
		private float m_play_start;

		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public bool loop { get; set; }

		// A clip that does not loop ends by itself after its length.
		public bool isPlaying
		{
			get
			{
				if (!m_playing || !clip)
				{
					return false;
				}
				// Measured in scaled Time.time here; Unity's playback ignores Time.timeScale.
				if (!loop && Time.time - m_play_start >= clip.length)
				{
					m_playing = false;
				}
				return m_playing;
			}
		}

		public void Play()
		{
			m_playing = true;
			m_play_start = Time.time;
		}

		public void Stop()
		{
			m_playing = false;
		}

		// A one-shot plays over the source's clip and leaves isPlaying as it was.
		public void PlayOneShot(AudioClip one_shot)
		{
			if (!one_shot)
			{
				Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
			}
		}
	}
}
