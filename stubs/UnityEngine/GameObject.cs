// Stand-in for the engine's UnityEngine.GameObject: a named, tagged node holding a Transform and components,
// with activation, component lookup, Find by name or tag, and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object in a scene (or in a prefab asset when created while an asset is built).
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal readonly bool live;
        internal bool keep;
        internal bool activeSelfValue = true;
        private string tagValue = "Untagged";

        public GameObject(string _name) : this(_name, false)
        {
        }

        internal GameObject(string _name, bool _rect)
        {
            objName = _name;
            live = Engine.assetDepth == 0;
            Transform t = _rect ? new RectTransform() : new Transform();
            t.go = this;
            comps.Add(t);
            if (live) Engine.objects.Add(this);
        }

        public GameObject gameObject => this;

        public Transform transform => (Transform)comps[0];

        public string tag { get => tagValue; set => tagValue = value; }

        public bool CompareTag(string _tag) => tagValue == _tag;

        public bool activeSelf { get => activeSelfValue; internal set => activeSelfValue = value; }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentValue)
                    if (!t.go.activeSelfValue) return false;
                return true;
            }
        }

        /// <summary>Activates or deactivates; components get OnEnable/OnDisable, and deactivation stops their coroutines.</summary>
        public void SetActive(bool _value)
        {
            if (destroyed || activeSelfValue == _value) return;
            activeSelfValue = _value;
            Engine.RefreshTree(transform);
        }

        /// <summary>Adds a component; on a live active object Awake and OnEnable run now, Start before its next Update.
        /// Adding a RectTransform turns the object's Transform into a RectTransform.</summary>
        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(RectTransform))
            {
                if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return (T)(Component)transform;
            }
            T c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c);
            return c;
        }

        internal void Attach(Component _c)
        {
            _c.go = this;
            comps.Add(_c);
            if (!live) return;
            Engine.components.Add(_c);
            if (_c is Camera cam) Engine.cameras.Add(cam);
            if (_c is BoxCollider2D box) Engine.colliders.Add(box);
            if (Engine.deferred != null)
            {
                _c.pendingInit = true;
                Engine.deferred.Add(_c);
            }
            else Engine.Refresh(_c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in comps)
                if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in comps)
                if (c is T t && !c.destroyed) found.Add(t);
            return found.ToArray();
        }

        /// <summary>The first T on this object (searched even when inactive, as in the engine) or an
        /// active descendant, depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] own = GetComponents<T>();
            if (own.Length > 0 || !activeInHierarchy) return own.Length > 0 ? own[0] : default;
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Every T on this object and its descendants, skipping inactive objects.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            collect(transform, found);
            return found.ToArray();
        }

        private static void collect<T>(Transform _t, List<T> _found)
        {
            if (!_t.go.activeSelfValue) return;
            foreach (Component c in _t.go.comps)
                if (c is T t && !c.destroyed) _found.Add(t);
            foreach (Transform child in _t.children) collect(child, _found);
        }

        /// <summary>Calls the method of that name (any visibility, 0 or 1 parameter) on every MonoBehaviour here.</summary>
        public void SendMessage(string _methodName, object _value, SendMessageOptions _options) => Engine.Send(this, _methodName, _value);

        /// <summary>The first active live GameObject with that name, in creation order.</summary>
        public static GameObject Find(string _name)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.objName == _name && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>The first active live GameObject with that tag, in creation order.</summary>
        public static GameObject FindGameObjectWithTag(string _tag)
        {
            foreach (GameObject go in Engine.objects)
                if (!go.destroyed && go.tagValue == _tag && go.activeInHierarchy) return go;
            return null;
        }
    }
}
