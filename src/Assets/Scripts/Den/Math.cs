namespace Den
{
    /// <summary>
    /// Small math helpers.
    /// </summary>
    public static class Math
    {
        /// <summary>
        /// Wraps a value into [min, max).
        /// </summary>
        public static int Wrap(int value, int min, int max)
        {
            int range = max - min;
            return min + ((value - min) % range + range) % range;
        }

        /// <summary>
        /// Maps a value from one range onto another, without clamping.
        /// </summary>
        public static float Map(float value, float inMin, float inMax, float outMin, float outMax)
        {
            return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
        }

        /// <summary>
        /// True or false, at random.
        /// </summary>
        public static bool TrueOrFalse()
        {
            return UnityEngine.Random.Range(0, 2) == 0;
        }

        /// <summary>
        /// 1 or -1, at random.
        /// </summary>
        public static int Either1orNegative1 { get => TrueOrFalse() ? 1 : -1; }
    }
}
