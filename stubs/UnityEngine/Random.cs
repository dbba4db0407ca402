// Stand-in for the engine's UnityEngine.Random: seeded random numbers with the engine's bounds.
namespace UnityEngine
{
    /// <summary>
    /// Random numbers from one deterministic generator. As in the engine, it starts from a different
    /// seed each launch; setting <see cref="seed"/> makes the numbers repeat.
    /// </summary>
    public static class Random
    {
        private static int currentSeed = System.Environment.TickCount;
        private static System.Random generator = new System.Random(currentSeed);

        /// <summary>Setting it restarts the sequence from that seed.</summary>
        public static int seed
        {
            get { return currentSeed; }
            set
            {
                currentSeed = value;
                generator = new System.Random(value);
            }
        }

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value => generator.Next(0, 16777217) / 16777216f;

        /// <summary>A number from min to max, both included.</summary>
        public static float Range(float _min, float _max) => _min + (_max - _min) * value;

        /// <summary>A whole number from min up to max - 1 (max excluded); min when max is not above min.</summary>
        public static int Range(int _min, int _max) => _max <= _min ? _min : generator.Next(_min, _max);
    }
}
