// Stand-in for the engine's UnityEngine.Texture: the base of images, reduced to their size in pixels.
namespace UnityEngine
{
    /// <summary>
    /// An image's size in pixels; no pixels are kept.
    /// </summary>
    public abstract class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }
}
