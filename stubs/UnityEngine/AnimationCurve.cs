// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): a curve through keys, evaluated with Hermite tangents and held flat outside its keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_keys = new Keyframe[0];

		public AnimationCurve()
		{
		}

		// A copy, sorted by time.
		public Keyframe[] keys
		{
			get { return m_keys == null ? new Keyframe[0] : (Keyframe[])m_keys.Clone(); }
		}

		public float Evaluate(float time)
		{
			if (m_keys == null || m_keys.Length == 0)
			{
				return 0f;
			}
			if (time <= m_keys[0].time)
			{
				return m_keys[0].value;
			}
			Keyframe last = m_keys[m_keys.Length - 1];
			if (time >= last.time)
			{
				return last.value;
			}
			int index = 1;
			while (m_keys[index].time < time)
			{
				index++;
			}
			Keyframe from = m_keys[index - 1];
			Keyframe to = m_keys[index];
			float span = to.time - from.time;
			if (span <= 0f)
			{
				return to.value;
			}
			float s = (time - from.time) / span;
			float s2 = s * s;
			float s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * from.value
				+ (s3 - 2f * s2 + s) * span * from.outTangent
				+ (-2f * s3 + 3f * s2) * to.value
				+ (s3 - s2) * span * to.inTangent;
		}
	}
}
