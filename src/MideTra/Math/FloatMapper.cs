/*
 * A piecewise-linear map from a float to a float, given in data as sorted keys and their values:
 * {keys: [0, 12, 24], values: [0.2, 1, 0.2]}. Inputs outside the keys take the nearest end value;
 * an empty mapper gives 0.
 */
namespace MideTra.Math
{
    using System.Collections.Generic;

    public class FloatMapper
    {
        public List<float> keys = new List<float>();
        public List<float> values = new List<float>();

        public bool IsEmpty { get { return keys == null || values == null || keys.Count == 0 || values.Count == 0; } }

        public float Eval(float x)
        {
            if (IsEmpty) { return 0f; }
            int count = System.Math.Min(keys.Count, values.Count);
            if (x <= keys[0]) { return values[0]; }
            for (int i = 1; i < count; i++)
            {
                if (x < keys[i])
                {
                    float span = keys[i] - keys[i - 1];
                    float t = span > 0f ? (x - keys[i - 1]) / span : 1f;
                    return values[i - 1] + (values[i] - values[i - 1]) * t;
                }
            }
            return values[count - 1];
        }
    }
}
