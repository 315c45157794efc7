/*
 * Weighted mean, e.g. values {2,4} with weights {1,3} give (2+12)/4 = 3.5; the loop runs over
 * values.Length, while every weight counts toward the divisor.
 */
namespace Zennetia.SyraLor.Internal
{
    public class MathUtils
    {
        internal const float Epsilon = 0.00001f;

        public MathUtils()
        {
        }

        internal static float WeightedAverage(float[] values, float[] weights)
        {
            float result = 0f;

            for (int i = 0; i < values.Length; i++)
				result += weights[i] * values[i];

            float totalWeight = 0;
            foreach (float f in weights)
                totalWeight += (float) f;

            result /= totalWeight;

            return result;
        }
    }
}
