// Stand-in for the engine's UnityEngine.Object: the base of every engine object, with "fake null" for destroyed
// objects, deferred Destroy, DontDestroyOnLoad, Instantiate (deep clone of a hierarchy) and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        internal string objName = "";

        public virtual string name { get => objName; set => objName = value; }

        internal static bool IsNull(Object _o) => (object)_o == null || _o.destroyed;

        public static bool operator ==(Object _a, Object _b)
        {
            bool an = IsNull(_a), bn = IsNull(_b);
            return an || bn ? an && bn : ReferenceEquals(_a, _b);
        }

        public static bool operator !=(Object _a, Object _b) => !(_a == _b);

        public static implicit operator bool(Object _o) => !IsNull(_o);

        public override bool Equals(object _o) => _o is Object o ? this == o : _o == null && destroyed;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the frame (a GameObject with its children and components).</summary>
        public static void Destroy(Object _obj) => Destroy(_obj, 0f);

        /// <summary>Destroys the object at the end of the first frame at least _t seconds of scaled time from now.</summary>
        public static void Destroy(Object _obj, float _t)
        {
            if (!IsNull(_obj)) Engine.pendingDestroys.Add((_obj, Engine.time + _t));
        }

        /// <summary>Keeps the object's root GameObject when SceneManager.LoadScene runs.</summary>
        public static void DontDestroyOnLoad(Object _target)
        {
            GameObject go = _target as GameObject ?? (_target as Component)?.gameObject;
            if (go != null) go.transform.Root.gameObject.keep = true;
        }

        /// <summary>The first live object of type T on an active GameObject, in creation order.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Component c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) return t;
            return null;
        }

        /// <summary>Every live object of type T on an active GameObject, in creation order.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Component c in Engine.components)
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy) found.Add(t);
            return found.ToArray();
        }

        /// <summary>Clones a GameObject with its whole hierarchy, at the scene root.</summary>
        public static T Instantiate<T>(T _original) where T : Object
        {
            GameObject src = _original as GameObject;
            if (IsNull(src)) throw new ArgumentException("The Object you want to instantiate is null.");
            List<Component> outer = Engine.deferred;
            Engine.deferred = new List<Component>();
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone;
            List<Component> mine;
            try
            {
                clone = cloneObject(src, null, map);
                clone.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in map)
                    if (pair.Key is Component c) copyFields(c, (Component)pair.Value, map);
            }
            finally
            {
                mine = Engine.deferred;
                Engine.deferred = outer;
            }
            if (outer != null) outer.AddRange(mine);
            else Engine.Flush(mine);
            return (T)(object)clone;
        }

        /// <summary>Clones like Instantiate(T) and places the clone at the position and rotation given.</summary>
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
        {
            List<Component> outer = Engine.deferred;
            Engine.deferred = Engine.deferred ?? new List<Component>();
            T clone;
            try
            {
                clone = Instantiate(_original);
                Transform t = ((GameObject)(object)clone).transform;
                t.position = _position;
                t.rotation = _rotation;
            }
            finally
            {
                List<Component> mine = Engine.deferred;
                Engine.deferred = outer;
                if (outer == null) Engine.Flush(mine);
            }
            return clone;
        }

        private static GameObject cloneObject(GameObject _src, Transform _parent, Dictionary<object, object> _map)
        {
            GameObject go = new GameObject(_src.name, _src.transform is RectTransform);
            go.tag = _src.tag;
            go.activeSelf = _src.activeSelf;
            _map[_src] = go;
            Transform st = _src.transform, t = go.transform;
            _map[st] = t;
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.rotation = st.rotation;
            if (st is RectTransform sr) ((RectTransform)t).sizeDelta = sr.sizeDelta;
            if (_parent != null) t.SetParent(_parent, false);
            foreach (Component c in _src.comps.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                _map[c] = copy;
                go.Attach(copy);
            }
            foreach (Transform child in st.children.ToArray())
                cloneObject(child.gameObject, t, _map);
            return go;
        }

        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>
        /// The fields Instantiate copies: all instance fields of the engine's own component types, and for game
        /// scripts the ones the engine serializes (public or [SerializeField], not [NonSerialized]).
        /// </summary>
        private static List<FieldInfo> clonedFields(Type _type)
        {
            if (fieldCache.TryGetValue(_type, out List<FieldInfo> list)) return list;
            list = new List<FieldInfo>();
            for (Type t = _type; t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Behaviour) && f.Name != "enabledSelf") continue;
                    if (engineType || ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
                        list.Add(f);
                }
            }
            fieldCache[_type] = list;
            return list;
        }

        private static void copyFields(Component _from, Component _to, Dictionary<object, object> _map)
        {
            foreach (FieldInfo f in clonedFields(_from.GetType()))
                f.SetValue(_to, remap(f.GetValue(_from), _map));
        }

        private static object remap(object _value, Dictionary<object, object> _map)
        {
            if (_value == null) return null;
            if (_value is Object) return _map.TryGetValue(_value, out object o) ? o : _value;
            if (_value is Array a)
            {
                Array copy = (Array)a.Clone();
                if (!a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(remap(copy.GetValue(i), _map), i);
                return copy;
            }
            Type type = _value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)_value) copy.Add(remap(item, _map));
                return copy;
            }
            return _value;
        }
    }
}
