/*
 * A piecewise-linear map from a float (such as the hour of day) to a colour, blending between
 * the colours set at sorted keys and holding the end colours outside them.
 */
namespace MideTra.Math
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ColorMapper
    {
        public List<float> keys = new List<float>();
        public List<Color> colors = new List<Color>();

        // colours as "rrggbb" or "rrggbbaa" hex strings, one per key
        public void InitFromHexStrings(List<float> keys, List<string> hexes)
        {
            this.keys = new List<float>(keys);
            colors = new List<Color>();
            foreach (var hex in hexes) { colors.Add(ParseHex(hex)); }
        }

        public static Color ParseHex(string hex)
        {
            hex = hex.TrimStart('#');
            uint v = System.Convert.ToUInt32(hex, 16);
            if (hex.Length <= 6) { v = (v << 8) | 0xff; }
            return new Color(((v >> 24) & 0xff) / 255f, ((v >> 16) & 0xff) / 255f, ((v >> 8) & 0xff) / 255f, (v & 0xff) / 255f);
        }

        public Color Eval(float x)
        {
            int count = System.Math.Min(keys.Count, colors.Count);
            if (count == 0) { return Color.white; }
            if (x <= keys[0]) { return colors[0]; }
            for (int i = 1; i < count; i++)
            {
                if (x < keys[i])
                {
                    float span = keys[i] - keys[i - 1];
                    float t = span > 0f ? (x - keys[i - 1]) / span : 1f;
                    return Color.Lerp(colors[i - 1], colors[i], t);
                }
            }
            return colors[count - 1];
        }
    }
}
