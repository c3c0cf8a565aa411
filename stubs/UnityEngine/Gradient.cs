// Stand-in for UnityEngine.Gradient (Unity engine): colour and alpha keys blended linearly, clamped outside the keys; white by default.
using System;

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
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])colors.Clone(); }
            set
            {
                // Any number of keys is accepted here, while Unity allows at most eight colour
                // keys and eight alpha keys per gradient.
                colors = (GradientColorKey[])value.Clone();
                Array.Sort(colors, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])alphas.Clone(); }
            set
            {
                alphas = (GradientAlphaKey[])value.Clone();
                Array.Sort(alphas, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colors.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && colors[i].time < time) i++;
                if (i == 0) c = colors[0].color;
                else if (i == n) c = colors[n - 1].color;
                else c = Color.Lerp(colors[i - 1].color, colors[i].color, Fraction(colors[i - 1].time, colors[i].time, time));
            }
            float alpha = 1f;
            n = alphas.Length;
            if (n > 0)
            {
                int i = 0;
                while (i < n && alphas[i].time < time) i++;
                if (i == 0) alpha = alphas[0].alpha;
                else if (i == n) alpha = alphas[n - 1].alpha;
                else alpha = Mathf.Lerp(alphas[i - 1].alpha, alphas[i].alpha, Fraction(alphas[i - 1].time, alphas[i].time, time));
            }
            c.a = alpha;
            return c;
        }

        private static float Fraction(float from, float to, float time) { return to > from ? (time - from) / (to - from) : 1f; }
    }
}
