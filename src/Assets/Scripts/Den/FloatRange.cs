namespace Den
{
    /// <summary>
    /// A range of floats, set in the inspector.
    /// </summary>
    [System.Serializable]
    public struct FloatRange
    {
        /// <summary>
        /// Each read of Random draws a new value; min is not checked against max.
        /// </summary>
        public float min;
        public float max;

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// A random float in the range.
        /// </summary>
        public float Random { get => UnityEngine.Random.Range(min, max); }
    }
}
