// Stand-in for the engine's UnityEngine.UI.Image: a UI element showing a sprite.
namespace UnityEngine.UI
{
    /// <summary>
    /// Shows a sprite (kept, not drawn).
    /// </summary>
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Sizes the element's RectTransform to the sprite's size in pixels.</summary>
        public override void SetNativeSize()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }
}
