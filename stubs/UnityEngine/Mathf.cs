// Stand-in for Unity's UnityEngine.Mathf and UnityEngine.Random: only the members the project calls.
using System;

namespace UnityEngine {
    public static class Mathf {
        public static int Max(int a, int b) {
            return a > b ? a : b;
        }

        public static float Max(float a, float b) {
            return a > b ? a : b;
        }

        public static int Min(int a, int b) {
            return a < b ? a : b;
        }

        public static float Min(float a, float b) {
            return a < b ? a : b;
        }

        public static int Abs(int value) {
            return Math.Abs(value);
        }

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>1 for zero or positive, -1 for negative (as Unity).</summary>
        public static float Sign(float f) {
            return f >= 0f ? 1f : -1f;
        }

        public static float Sqrt(float f) {
            return (float)Math.Sqrt(f);
        }
    }

    public static class Random {
        private static int currentSeed = Environment.TickCount;
        private static System.Random generator = new System.Random(currentSeed);

        /// <summary>Setting it restarts the sequence deterministically; reading it gives the last seed set.</summary>
        public static int seed {
            get { return currentSeed; }
            set {
                currentSeed = value;
                generator = new System.Random(value);
            }
        }

        /// <summary>minInclusive when maxExclusive is not greater.</summary>
        public static int Range(int minInclusive, int maxExclusive) {
            if (maxExclusive <= minInclusive) {
                return minInclusive;
            }
            return generator.Next(minInclusive, maxExclusive);
        }
    }
}
