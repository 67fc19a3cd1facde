// Stand-in for the Unity engine's AnimationCurve and Keyframe: keys evaluated for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
#pragma warning disable CS0649 // filled from serialized data only
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;
#pragma warning restore CS0649

        public float time { get { return m_Time; } }
        public float value { get { return m_Value; } }
        public float inTangent { get { return m_InTangent; } }
        public float outTangent { get { return m_OutTangent; } }
    }

    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();

        /// <summary>
        /// The curve's value at time: a cubic Hermite spline between the two keys around it (the first key's
        /// outTangent and the second's inTangent, as slopes per unit of time; an infinite tangent holds the first
        /// key's value), the end keys' values before the first and after the last key, 0 with no keys.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[n - 1].time) return m_Curve[n - 1].value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            float span = k1.time - k0.time;
            if (span <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / span, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * span * k0.outTangent
                + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * span * k1.inTangent;
        }
    }
}
