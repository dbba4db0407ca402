// Stand-in for the engine's UnityEngine.Camera: a pixel camera, one world unit per screen pixel, centred on
// its position.
namespace UnityEngine
{
    /// <summary>
    /// A camera. Nothing is drawn; it maps between screen pixels and world units.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The first live, enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.cameras)
                    if (!c.destroyed && c.enabledSelf && c.go.CompareTag("MainCamera") && c.go.activeInHierarchy) return c;
                return null;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;

        public Color backgroundColor { get; set; }

        /// <summary>Camera position + (x - width / 2, y - height / 2, z).</summary>
        public Vector3 ScreenToWorldPoint(Vector3 _position) =>
            transform.position + new Vector3(_position.x - Screen.width / 2f, _position.y - Screen.height / 2f, _position.z);

        public Vector3 WorldToScreenPoint(Vector3 _position)
        {
            Vector3 d = _position - transform.position;
            return new Vector3(d.x + Screen.width / 2f, d.y + Screen.height / 2f, d.z);
        }

        /// <summary>Whether a world point is within the view, widened by _margin on each side.</summary>
        internal bool Sees(Vector3 _point, float _margin)
        {
            Vector3 d = _point - transform.position;
            return System.Math.Abs(d.x) <= Screen.width / 2f + _margin && System.Math.Abs(d.y) <= Screen.height / 2f + _margin;
        }
    }
}
