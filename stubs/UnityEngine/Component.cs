// Stand-in for the engine's UnityEngine.Component: something attached to a GameObject, forwarding to it.
namespace UnityEngine
{
    /// <summary>
    /// A part of a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool pendingInit;
        internal bool awoken;
        internal bool enabledState;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name { get => go.name; set => go.name = value; }

        public bool CompareTag(string _tag) => go.CompareTag(_tag);

        public T GetComponent<T>() => go.GetComponent<T>();

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        /// <summary>Calls the method of that name on every MonoBehaviour of this object and of each of its parents.</summary>
        public void SendMessageUpwards(string _methodName, SendMessageOptions _options)
        {
            for (Transform t = transform; t != null; t = t.parentValue)
                Engine.Send(t.go, _methodName, null);
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        /// <summary>Enabling or disabling a MonoBehaviour sends it OnEnable or OnDisable.</summary>
        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (go != null && go.live && !destroyed) Engine.Refresh(this);
            }
        }
    }
}
