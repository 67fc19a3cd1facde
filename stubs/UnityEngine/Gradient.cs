// Stand-in for the Unity engine's Gradient, GradientColorKey and GradientAlphaKey: evaluated for real.
namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour keys and alpha keys blended linearly; a new gradient is opaque white.</summary>
    public class Gradient
    {
        /// <summary>
        /// Keys here come only from these serialized fields, for instance as copied by Instantiate;
        /// Unity's Gradient also has colorKeys, alphaKeys, SetKeys and a mode, which this stub
        /// lacks, and here Evaluate always blends.
        /// </summary>
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>The colour at time (0 to 1); before the first key and after the last the end keys hold.</summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_ColorKeys[i].time < time) i++;
                if (i == 0) c = m_ColorKeys[0].color;
                else if (i == n) c = m_ColorKeys[n - 1].color;
                else
                {
                    GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
                    float span = k1.time - k0.time;
                    c = span > 0f ? Color.LerpUnclamped(k0.color, k1.color, (time - k0.time) / span) : k1.color;
                }
            }

            float alpha = 1f;
            n = m_AlphaKeys.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && m_AlphaKeys[i].time < time) i++;
                if (i == 0) alpha = m_AlphaKeys[0].alpha;
                else if (i == n) alpha = m_AlphaKeys[n - 1].alpha;
                else
                {
                    GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
                    float span = k1.time - k0.time;
                    alpha = span > 0f ? Mathf.LerpUnclamped(k0.alpha, k1.alpha, (time - k0.time) / span) : k1.alpha;
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
