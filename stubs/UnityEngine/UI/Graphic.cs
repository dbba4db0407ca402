// Stand-in for the engine's UnityEngine.UI.Graphic: the base of drawn UI elements, keeping their colour.
namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element with a colour. Nothing is drawn; fades take effect at once.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>Sets the alpha (clamped to 0..1) straight away; the fade time is not waited for.</summary>
        public void CrossFadeAlpha(float _alpha, float _duration, bool _ignoreTimeScale)
        {
            Color c = color;
            c.a = Mathf.Clamp01(_alpha);
            color = c;
        }

        /// <summary>Sizes the element to its content; see <see cref="Image.SetNativeSize"/>.</summary>
        public virtual void SetNativeSize()
        {
        }
    }
}
