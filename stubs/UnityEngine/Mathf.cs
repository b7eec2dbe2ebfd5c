// Stand-in for Unity's UnityEngine.Mathf and UnityEngine.Random: only the members the project calls.
using System;

namespace UnityEngine {
    public static class Mathf {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;

        public static int Max(int a, int b) {
            return a > b ? a : b;
        }

        public static int Max(params int[] values) {
            if (values.Length == 0) {
                return 0;
            }
            int max = values[0];
            foreach (int v in values) {
                max = v > max ? v : max;
            }
            return max;
        }

        public static float Max(float a, float b) {
            return a > b ? a : b;
        }

        public static float Max(params float[] values) {
            if (values.Length == 0) {
                return 0f;
            }
            float max = values[0];
            foreach (float v in values) {
                max = v > max ? v : max;
            }
            return max;
        }

        public static int Min(int a, int b) {
            return a < b ? a : b;
        }

        public static int Min(params int[] values) {
            if (values.Length == 0) {
                return 0;
            }
            int min = values[0];
            foreach (int v in values) {
                min = v < min ? v : min;
            }
            return min;
        }

        public static float Min(float a, float b) {
            return a < b ? a : b;
        }

        public static float Min(params float[] values) {
            if (values.Length == 0) {
                return 0f;
            }
            float min = values[0];
            foreach (float v in values) {
                min = v < min ? v : min;
            }
            return min;
        }

        public static int Abs(int value) {
            return Math.Abs(value);
        }

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static int Clamp(int value, int min, int max) {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp(float value, float min, float max) {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>1 for zero or positive, -1 for negative (as Unity).</summary>
        public static float Sign(float f) {
            return f >= 0f ? 1f : -1f;
        }

        public static float Floor(float f) {
            return (float)Math.Floor(f);
        }

        public static float Ceil(float f) {
            return (float)Math.Ceiling(f);
        }

        /// <summary>Halves round to the even neighbour (as Unity).</summary>
        public static float Round(float f) {
            return (float)Math.Round(f);
        }

        public static int FloorToInt(float f) {
            return (int)Math.Floor(f);
        }

        public static int CeilToInt(float f) {
            return (int)Math.Ceiling(f);
        }

        public static int RoundToInt(float f) {
            return (int)Math.Round(f);
        }

        public static float Sqrt(float f) {
            return (float)Math.Sqrt(f);
        }

        public static float Pow(float f, float p) {
            return (float)Math.Pow(f, p);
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

        public static float Range(float minInclusive, float maxInclusive) {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }

        public static float value {
            get { return (float)generator.NextDouble(); }
        }
    }
}
