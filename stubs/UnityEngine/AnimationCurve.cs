// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity engine): a curve of keys evaluated as cubic Hermite
// segments by their tangents, held at the end values outside the keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Keyframe
	{
		[SerializeField] float m_Time;
		[SerializeField] float m_Value;
		[SerializeField] float m_InTangent;
		[SerializeField] float m_OutTangent;

		public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[Serializable]
	public partial class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { m_Keys = new Keyframe[0]; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		/// <summary>
		/// Unlike Unity, there are no key weights or wrap modes, so each segment is plain
		/// unweighted Hermite and times past the ends always give the end key's value.
		/// </summary>
		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time) i++;
			Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float t = (time - k0.time) / dt;
			float t2 = t * t, t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value
				+ (t3 - 2f * t2 + t) * k0.outTangent * dt
				+ (-2f * t3 + 3f * t2) * k1.value
				+ (t3 - t2) * k1.inTangent * dt;
		}
	}
}
