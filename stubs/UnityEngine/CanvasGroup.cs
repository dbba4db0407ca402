// Stand-in for the engine's UnityEngine.CanvasGroup: the shared alpha of a UI subtree.
namespace UnityEngine
{
    /// <summary>
    /// Fades a group of UI elements together; the alpha is only kept.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
