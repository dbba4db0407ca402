// Stand-in for the engine's UnityEngine.Canvas: the root of a UI, keeping its sorting and camera settings.
namespace UnityEngine
{
    /// <summary>
    /// A UI root. Nothing is drawn; the settings are only kept.
    /// </summary>
    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public float planeDistance { get; set; }
        public string sortingLayerName { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
    }
}
