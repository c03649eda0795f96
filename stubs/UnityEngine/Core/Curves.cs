// Stand-in for the Unity engine's AnimationCurve/Keyframe (hermite evaluation) and Gradient.
using System;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }


    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] m_Keys;

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
        }
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set
            {
                m_Keys = (Keyframe[])(value ?? new Keyframe[0]).Clone();
                Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
            }
        }

        public int length => m_Keys.Length;

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[m_Keys.Length - 1];
            // Times before the first key or after the last key always clamp to the end key values
            // here. Unity applies the curve's preWrapMode and postWrapMode, which this stub lacks,
            // so curves set to Loop or PingPong in Unity evaluate differently.
            if (time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }
            for (int i = 0; i < m_Keys.Length - 1; i++)
            {
                Keyframe k0 = m_Keys[i];
                Keyframe k1 = m_Keys[i + 1];
                if (time >= k0.time && time <= k1.time)
                {
                    float dt = k1.time - k0.time;
                    if (dt <= 0f)
                    {
                        return k1.value;
                    }
                    if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
                    {
                        return k0.value;
                    }
                    float t = (time - k0.time) / dt;
                    float t2 = t * t;
                    float t3 = t2 * t;
                    float h00 = 2f * t3 - 3f * t2 + 1f;
                    float h10 = t3 - 2f * t2 + t;
                    float h01 = -2f * t3 + 3f * t2;
                    float h11 = t3 - t2;
                    // This is always the unweighted cubic Hermite. This Keyframe has no tangent
                    // weights, while Unity's Keyframe carries inWeight and outWeight and uses them
                    // when its tangents are weighted.
                    return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
                }
            }
            return last.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
            Array.Sort(this.colorKeys, (p, q) => p.time.CompareTo(q.time));
            Array.Sort(this.alphaKeys, (p, q) => p.time.CompareTo(q.time));
        }

        /// <summary>
        /// Keys always blend linearly here. Unity's Gradient also has a mode property whose Fixed
        /// setting holds each key's colour without blending, and this stub has no such property.
        /// </summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (colorKeys.Length > 0)
            {
                c = colorKeys[colorKeys.Length - 1].color;
                if (time <= colorKeys[0].time)
                {
                    c = colorKeys[0].color;
                }
                for (int i = 0; i < colorKeys.Length - 1; i++)
                {
                    if (time >= colorKeys[i].time && time <= colorKeys[i + 1].time)
                    {
                        float span = colorKeys[i + 1].time - colorKeys[i].time;
                        c = Color.Lerp(colorKeys[i].color, colorKeys[i + 1].color, span > 0f ? (time - colorKeys[i].time) / span : 1f);
                        break;
                    }
                }
            }
            float alpha = 1f;
            if (alphaKeys.Length > 0)
            {
                alpha = alphaKeys[alphaKeys.Length - 1].alpha;
                if (time <= alphaKeys[0].time)
                {
                    alpha = alphaKeys[0].alpha;
                }
                for (int i = 0; i < alphaKeys.Length - 1; i++)
                {
                    if (time >= alphaKeys[i].time && time <= alphaKeys[i + 1].time)
                    {
                        float span = alphaKeys[i + 1].time - alphaKeys[i].time;
                        alpha = Mathf.Lerp(alphaKeys[i].alpha, alphaKeys[i + 1].alpha, span > 0f ? (time - alphaKeys[i].time) / span : 1f);
                        break;
                    }
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
