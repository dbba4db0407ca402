// Stand-in for the engine's UnityEngine.Rect: a rectangle given by position and size.
namespace UnityEngine
{
    /// <summary>
    /// A rectangle: corner x, y and its width and height.
    /// </summary>
    public struct Rect
    {
        public Rect(float _x, float _y, float _width, float _height)
        {
            x = _x;
            y = _y;
            width = _width;
            height = _height;
        }

        public float x { get; }
        public float y { get; }
        public float width { get; }
        public float height { get; }
    }
}
