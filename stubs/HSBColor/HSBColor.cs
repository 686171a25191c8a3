// Stand-in for HSBColor, the community script the game uses for hue/saturation/brightness colours: the fields h, s,
// b, a (each 0..1) and the conversions from and to UnityEngine.Color, computed for real.
using UnityEngine;

public struct HSBColor
{
    public float h, s, b, a;

    public HSBColor(float h, float s, float b, float a) { this.h = h; this.s = s; this.b = b; this.a = a; }

    public static HSBColor FromColor(Color color)
    {
        float max = Mathf.Max(color.r, color.g, color.b), min = Mathf.Min(color.r, color.g, color.b), d = max - min;
        float h = 0f;
        if (d > 0f)
        {
            if (max == color.r) h = (color.g - color.b) / d;
            else if (max == color.g) h = 2f + (color.b - color.r) / d;
            else h = 4f + (color.r - color.g) / d;
            h = Mathf.Repeat(h / 6f, 1f);
        }
        return new HSBColor(h, max > 0f ? d / max : 0f, max, color.a);
    }

    public Color ToColor()
    {
        float sector = Mathf.Repeat(h, 1f) * 6f, f = sector - Mathf.Floor(sector);
        float p = b * (1f - s), q = b * (1f - s * f), t = b * (1f - s * (1f - f));
        switch ((int)Mathf.Floor(sector) % 6)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
