/*
 * Formats a Color as "#RRGGBB" and drops alpha; each channel is clamped to 0–1, then multiplied by
 * 255 and truncated, so 0.5 gives 7F.
 */
using UnityEngine;

public static class ColorTypeConverter
{
    public static string ToRGBHex(this Color c)
    {
        return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
    }

    private static byte ToByte(float f)
    {
        f = Mathf.Clamp01(f);
        return (byte)(f * 255);
    }
}
