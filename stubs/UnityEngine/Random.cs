// Stand-in for the Unity engine's Random: one shared generator, computed for real.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random generator = new System.Random();

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value { get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); } }

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>A whole number from min included to max excluded; min when they are equal. If max is below min the range runs the other way (max excluded, min included).</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
            return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
        }
    }
}
