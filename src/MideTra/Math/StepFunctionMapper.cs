/*
 * A step function given in data as sorted thresholds and their values:
 * {keys: [0, 10, 50], values: [1, 2, 5]}. An input takes the value of the highest threshold it
 * reaches, and 0 below the first one.
 */
namespace MideTra.Math
{
    using System.Collections.Generic;

    public class StepFunctionMapper
    {
        public List<float> keys = new List<float>();
        public List<float> values = new List<float>();

        public float Evaluate(float x)
        {
            float result = 0f;
            if (keys == null || values == null) { return result; }
            int count = System.Math.Min(keys.Count, values.Count);
            for (int i = 0; i < count && x >= keys[i]; i++)
            {
                result = values[i];
            }
            return result;
        }
    }
}
