// Stand-in for the engine's UnityEngine.Mathf: float maths with the engine's rules (Clamp never throws, Lerp clamps t).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Float helpers as the engine defines them.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float _f) => Math.Abs(_f);

        public static int Abs(int _value) => Math.Abs(_value);

        public static int Min(int _a, int _b) => _a < _b ? _a : _b;

        /// <summary>Largest of the values.</summary>
        public static int Max(params int[] _values)
        {
            int max = _values[0];
            for (int i = 1; i < _values.Length; i++)
            {
                if (_values[i] > max)
                {
                    max = _values[i];
                }
            }

            return max;
        }

        /// <summary>True when a and b differ by less than a relative epsilon.</summary>
        public static bool Approximately(float _a, float _b) =>
            Math.Abs(_b - _a) < Math.Max(1E-06f * Math.Max(Math.Abs(_a), Math.Abs(_b)), float.Epsilon * 8f);

        /// <summary>The engine's clamp: below min gives min, else above max gives max (min wins when min > max).</summary>
        public static float Clamp(float _value, float _min, float _max)
        {
            if (_value < _min)
            {
                _value = _min;
            }
            else if (_value > _max)
            {
                _value = _max;
            }

            return _value;
        }

        /// <summary>The engine's clamp: below min gives min, else above max gives max (min wins when min > max).</summary>
        public static int Clamp(int _value, int _min, int _max)
        {
            if (_value < _min)
            {
                _value = _min;
            }
            else if (_value > _max)
            {
                _value = _max;
            }

            return _value;
        }

        public static float Clamp01(float _value) => Clamp(_value, 0f, 1f);

        /// <summary>The nearest int; a half goes to the even one.</summary>
        public static int RoundToInt(float _f) => (int)Math.Round(_f);

        /// <summary>From a to b; t is clamped to 0..1.</summary>
        public static float Lerp(float _a, float _b, float _t) => _a + (_b - _a) * Clamp01(_t);
    }
}
