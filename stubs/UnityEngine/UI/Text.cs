// Stand-in for the engine's UnityEngine.UI.Text: a UI label.
namespace UnityEngine.UI
{
    /// <summary>
    /// A label; its text is kept, not drawn.
    /// </summary>
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
