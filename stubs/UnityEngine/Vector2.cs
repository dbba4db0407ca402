// Stand-in for the engine's UnityEngine.Vector2: a 2D point or direction with the engine's operators.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// A 2D vector. The fields are mutable, as in the engine, so `pos.x = …` on a copy works.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float _x, float _y)
        {
            x = _x;
            y = _y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 right => new Vector2(1f, 0f);

        public static Vector2 operator +(Vector2 _a, Vector2 _b) => new Vector2(_a.x + _b.x, _a.y + _b.y);
        public static Vector2 operator *(Vector2 _a, float _d) => new Vector2(_a.x * _d, _a.y * _d);
        public static Vector2 operator *(float _d, Vector2 _a) => new Vector2(_a.x * _d, _a.y * _d);

        /// <summary>Adds z = 0, as the engine does.</summary>
        public static implicit operator Vector3(Vector2 _v) => new Vector3(_v.x, _v.y, 0f);

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
    }
}
