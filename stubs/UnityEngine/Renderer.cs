// Stand-in for the engine's UnityEngine.Renderer and MeshRenderer: nothing is drawn; visibility is worked
// out from the main camera's view.
namespace UnityEngine
{
    /// <summary>
    /// Draws an object. Keeps its sorting settings.
    /// </summary>
    public class Renderer : Component
    {
        private bool enabledValue = true;

        public bool enabled { get => enabledValue; set => enabledValue = value; }

        public string sortingLayerName { get; set; }

        public int sortingOrder { get; set; }

        /// <summary>Enabled, active, and its position within the main camera's view (plus one 128 px block).</summary>
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                return enabledValue && !destroyed && go.activeInHierarchy && cam != null && cam.Sees(transform.position, 128f);
            }
        }
    }

    /// <summary>
    /// Renders a mesh (sprites of 2D Toolkit use it).
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }
}
