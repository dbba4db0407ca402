// Stand-in for the engine's UnityEngine.Rect: a rectangle given by position and size.
namespace UnityEngine
{
    /// <summary>
    /// A rectangle: only its width and height are kept (nothing reads the corner).
    /// </summary>
    public struct Rect
    {
        public Rect(float _x, float _y, float _width, float _height)
        {
            width = _width;
            height = _height;
        }

        public float width { get; }
        public float height { get; }
    }
}
