// Stand-in for the engine's UnityEngine.UI.ScrollRect: a scrolling view over a content RectTransform.
namespace UnityEngine.UI
{
    /// <summary>
    /// A scroll view. Nothing is dragged here, so it rests: the position is only kept and the
    /// velocity stays zero.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }

        /// <summary>0 shows the left end of the content, 1 the right end.</summary>
        public float horizontalNormalizedPosition { get; set; }

        public Vector2 velocity { get; }
    }
}
