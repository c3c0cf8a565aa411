// Stand-in for UnityEngine.AnimationCurve and Keyframe (Unity engine): a curve through keys, Hermite between them by the keys' tangents
// (equal to the slope for a straight segment, infinite for a step), clamped before the first key and after the last.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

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
        private Keyframe[] keyframes;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        // Kept in time order; reading gives a copy.
        public Keyframe[] keys
        {
            get { return (Keyframe[])keyframes.Clone(); }
            set
            {
                keyframes = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(keyframes, (a, b) => a.time.CompareTo(b.time));
            }
        }

        // 0 with no keys, as in Unity.
        public float Evaluate(float time)
        {
            int n = keyframes.Length;
            if (n == 0) return 0f;
            if (time <= keyframes[0].time) return keyframes[0].value;
            if (time >= keyframes[n - 1].time) return keyframes[n - 1].value;
            int i = 1;
            while (keyframes[i].time < time) i++;
            Keyframe a = keyframes[i - 1], b = keyframes[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }
}
