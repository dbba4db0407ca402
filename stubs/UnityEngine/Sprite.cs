// Stand-in for the engine's UnityEngine.Sprite: a 2D image cut from a texture.
namespace UnityEngine
{
    /// <summary>
    /// A sprite over a texture. Made with <see cref="Create"/>, as in the engine.
    /// </summary>
    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        /// <summary>The part of the texture the sprite shows, in pixels.</summary>
        internal Rect rect { get; private set; }

        /// <summary>A sprite showing rect of texture; the pivot is not kept, since nothing is drawn.</summary>
        public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot) =>
            new Sprite { texture = _texture, rect = _rect };
    }
}
