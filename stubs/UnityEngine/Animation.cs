// Stand-in for Unity's legacy Animation, AnimationClip, AnimationState and PlayMode (UnityEngine): which clips play and for how long, timed by Time.time; no pose is applied.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public class AnimationClip : Object
	{
		// In seconds; Unity takes it from the clip's keys, here whoever builds the scene gives it.
		public float length { get; set; }
	}

	[Serializable]
	public class AnimationState
	{
		private float m_time;
		private float m_play_start;
		private bool m_playing;

		private AnimationState()
		{
		}

		[field: SerializeField] public string name { get; private set; }
		[field: SerializeField] public AnimationClip clip { get; private set; }

		public float length
		{
			get { return clip ? clip.length : 0f; }
		}

		// Seconds into the clip; it runs on while playing.
		public float time
		{
			get { return m_playing ? m_time + (Time.time - m_play_start) : m_time; }
			set
			{
				m_time = value;
				m_play_start = Time.time;
			}
		}

		// Time over length: 1 at the end of one play, and on past it while still playing.
		public float normalizedTime
		{
			get { return length > 0f ? time / length : (m_playing ? 1f : 0f); }
		}

		internal bool playing
		{
			get { return m_playing && (length <= 0f || time < length); }
		}

		// A state still running goes on; one that ran to its end starts again.
		internal void play()
		{
			if (playing)
			{
				return;
			}
			if (m_playing)
			{
				m_time = 0f;
			}
			m_play_start = Time.time;
			m_playing = true;
		}

		internal void stop()
		{
			m_playing = false;
			m_time = 0f;
		}

		internal void rewind()
		{
			m_time = 0f;
			m_play_start = Time.time;
		}
	}

	public class Animation : Behaviour
	{
		[SerializeField] private List<AnimationState> m_states = new List<AnimationState>();
		[SerializeField] private AnimationClip m_clip;

		// The default clip, played by Play().
		public AnimationClip clip
		{
			get { return m_clip; }
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in m_states)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		public int GetClipCount()
		{
			return m_states.Count;
		}

		public bool Play()
		{
			return m_clip ? Play(m_clip.name) : false;
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// Every state is on one layer, so both modes stop the others.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState target = this[animation];
			if (target == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in m_states)
			{
				if (state != target)
				{
					state.stop();
				}
			}
			target.play();
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState state in m_states)
			{
				state.stop();
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.stop();
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_states)
			{
				state.rewind();
			}
		}

		public void Rewind(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.rewind();
			}
		}

		// Applies the current pose; no pose is kept, so there is nothing to apply.
		public void Sample()
		{
		}
	}
}
