// Stand-in for the engine's UnityEngine.Transform: position, scale and rotation of an object in a hierarchy.
// Rotation is kept but does not turn children (nothing in the game rotates a parent of something it places).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Place of a GameObject; world position = parent position + parent lossy scale * local position.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 local;
        private Vector3 scale = Vector3.one;
        private Quaternion rot = Quaternion.identity;

        public Vector3 localPosition { get => local; set => local = value; }

        public Vector3 localScale { get => scale; set => scale = value; }

        public Quaternion rotation { get => rot; internal set => rot = value; }

        public Vector3 position
        {
            get => parentValue == null ? local : parentValue.position + mul(parentValue.lossyScale, local);
            set => local = parentValue == null ? value : div(value - parentValue.position, parentValue.lossyScale);
        }

        public Vector3 lossyScale => parentValue == null ? scale : mul(parentValue.lossyScale, scale);

        public Matrix4x4 localToWorldMatrix => default;

        public Transform parent { get => parentValue; set => SetParent(value, true); }

        public int childCount => children.Count;

        internal Transform Root => parentValue == null ? this : parentValue.Root;

        public Transform GetChild(int _index) => children[_index];

        /// <summary>The child with that name (or a "a/b" path), inactive ones included.</summary>
        public Transform Find(string _n)
        {
            Transform t = this;
            foreach (string part in _n.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.go.objName == part && !c.destroyed) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void Rotate(Vector3 _eulers) => rot = rot * Quaternion.Euler(_eulers.x, _eulers.y, _eulers.z);

        public void Translate(Vector3 _translation) => position = position + _translation;

        public void SetParent(Transform _parent) => SetParent(_parent, true);

        /// <summary>Moves under _parent (null: the scene root), keeping the world position and scale when asked.</summary>
        public void SetParent(Transform _parent, bool _worldPositionStays)
        {
            if ((object)_parent == parentValue) return;
            Vector3 pos = position, lossy = lossyScale;
            parentValue?.children.Remove(this);
            parentValue = _parent;
            _parent?.children.Add(this);
            if (_worldPositionStays)
            {
                position = pos;
                scale = _parent == null ? lossy : div(lossy, _parent.lossyScale);
            }
            if (go.live) Engine.RefreshTree(this);
        }

        /// <summary>Puts _other in this Transform's place (used to turn a Transform into a RectTransform).</summary>
        internal void ReplaceWith(Transform _other)
        {
            _other.go = go;
            _other.local = local;
            _other.scale = scale;
            _other.rot = rot;
            _other.parentValue = parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = _other;
            _other.children.AddRange(children);
            foreach (Transform c in children) c.parentValue = _other;
            children.Clear();
            go.comps[0] = _other;
            destroyed = true;
        }

        private static Vector3 mul(Vector3 _a, Vector3 _b) => new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);

        private static Vector3 div(Vector3 _a, Vector3 _b) =>
            new Vector3(_b.x == 0f ? 0f : _a.x / _b.x, _b.y == 0f ? 0f : _a.y / _b.y, _b.z == 0f ? 0f : _a.z / _b.z);
    }

    /// <summary>
    /// The Transform of a UI element. The anchored position is the local x, y; the rect is the size, centred.
    /// A GameObject gets one with AddComponent&lt;RectTransform&gt;().
    /// </summary>
    public class RectTransform : Transform
    {
        internal Vector2 size;

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta { get => size; set => size = value; }

        public Rect rect => new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
    }
}
