// Stand-in for the engine's UnityEngine.Color: an RGBA colour with channels in 0..1.
namespace UnityEngine
{
    /// <summary>
    /// An RGBA colour. Nothing is drawn; the channels are only kept.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        /// <summary>Opaque colour (a = 1).</summary>
        public Color(float _r, float _g, float _b) : this(_r, _g, _b, 1f)
        {
        }

        public Color(float _r, float _g, float _b, float _a)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color clear => new Color(0f, 0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f, 1f);

        /// <summary>Channel by channel from a to b; t is clamped to 0..1.</summary>
        public static Color Lerp(Color _a, Color _b, float _t)
        {
            _t = Mathf.Clamp01(_t);
            return new Color(_a.r + (_b.r - _a.r) * _t, _a.g + (_b.g - _a.g) * _t,
                             _a.b + (_b.b - _a.b) * _t, _a.a + (_b.a - _a.a) * _t);
        }
    }
}
