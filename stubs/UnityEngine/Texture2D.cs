// Stand-in for the engine's UnityEngine.Texture2D: a 2D image of a given size, without pixels.
namespace UnityEngine
{
    /// <summary>
    /// A 2D image; only its size is kept.
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int _width, int _height)
        {
            width = _width;
            height = _height;
        }
    }
}
