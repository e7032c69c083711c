using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// A colour as hue, saturation and value, each 0..1, with the alpha of the colour it came from.
    /// </summary>
    public struct ColorHSV
    {
        public float h, s, v, a;

        public static explicit operator ColorHSV(Color c)
        {
            float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
            float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
            float d = max - min;
            float h = 0f;
            // A grey has no spread between channels and keeps hue 0; black gets saturation 0
            // rather than dividing by a max of 0.
            if (d > 0f)
            {
                if (max == c.r) h = (c.g - c.b) / d;
                else if (max == c.g) h = 2f + (c.b - c.r) / d;
                else h = 4f + (c.r - c.g) / d;
                // The sector value runs -1..5, so it wraps after the divide: (1, 0, 0.5) gives
                // -0.5, then -0.083, then 0.917.
                h /= 6f;
                h -= (float)System.Math.Floor(h);
            }
            return new ColorHSV { h = h, s = max > 0f ? d / max : 0f, v = max, a = c.a };
        }

        public static explicit operator Color32(ColorHSV hsv)
        {
            float h6 = (hsv.h - (float)System.Math.Floor(hsv.h)) * 6f;
            // A hue a hair under 0 can wrap to exactly 1 in float, giving h6 = 6; the % 6 sends
            // that to sector 0.
            int sector = Mathf.FloorToInt(h6) % 6;
            float f = h6 - (float)System.Math.Floor(h6);
            float p = hsv.v * (1f - hsv.s), q = hsv.v * (1f - hsv.s * f), t = hsv.v * (1f - hsv.s * (1f - f));
            Color c;
            switch (sector)
            {
                case 0: c = new Color(hsv.v, t, p); break;
                case 1: c = new Color(q, hsv.v, p); break;
                case 2: c = new Color(p, hsv.v, t); break;
                case 3: c = new Color(p, q, hsv.v); break;
                case 4: c = new Color(t, p, hsv.v); break;
                default: c = new Color(hsv.v, p, q); break;
            }
            c.a = hsv.a;
            return c;
        }

        /// <summary>The hue wraps round into 0..1; saturation, value and alpha are clamped to it.</summary>
        public void Sanitize()
        {
            h -= (float)System.Math.Floor(h);
            s = Mathf.Clamp01(s);
            v = Mathf.Clamp01(v);
            a = Mathf.Clamp01(a);
        }
    }
}
