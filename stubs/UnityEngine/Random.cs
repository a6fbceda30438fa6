// Stand-in for the engine's Random (UnityEngine): one shared seeded generator.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Generator = new System.Random();

        public static float value => s_Generator.Next(0, 16777217) / 16777216f;

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            // A reversed range always gives minInclusive here, while Unity still picks a value
            // between the bounds.
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return s_Generator.Next(minInclusive, maxExclusive);
        }
    }
}
