// Stand-in for the engine's UnityEngine.Quaternion: a rotation, with the engine's Euler angle order (z, then x, then y).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A rotation as a unit quaternion.
    /// </summary>
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float _x, float _y, float _z, float _w)
        {
            x = _x;
            y = _y;
            z = _z;
            w = _w;
        }

        /// <summary>No rotation.</summary>
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>Rotation by z degrees about z, then x about x, then y about y (the engine's order).</summary>
        public static Quaternion Euler(float _x, float _y, float _z)
        {
            Quaternion qx = axis(_x, 1f, 0f, 0f);
            Quaternion qy = axis(_y, 0f, 1f, 0f);
            Quaternion qz = axis(_z, 0f, 0f, 1f);
            return qy * qx * qz;
        }

        /// <summary>Applies b first, then a.</summary>
        public static Quaternion operator *(Quaternion _a, Quaternion _b) => new Quaternion(
            _a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
            _a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
            _a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
            _a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);

        private static Quaternion axis(float _degrees, float _ax, float _ay, float _az)
        {
            float half = _degrees * MathF.PI / 360f;
            float s = MathF.Sin(half);
            return new Quaternion(_ax * s, _ay * s, _az * s, MathF.Cos(half));
        }
    }
}
