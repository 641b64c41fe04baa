// Stand-in for the Unity engine (not rebuilt): Random (one shared System.Random).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random m_rng = new System.Random();

        // 0..1, both ends included.
        public static float value { get { return m_rng.Next(0, 16777217) / 16777216f; } }

        // Max excluded (unless equal to min).
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return m_rng.Next(min, max);
            return max + 1 + m_rng.Next(min - max);
        }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = m_rng.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(m_rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }
}
