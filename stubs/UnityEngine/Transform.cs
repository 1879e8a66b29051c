// Stand-in for the Unity engine: Transform, the place of a GameObject in the hierarchy (parent, children,
// Find by path) with its position, rotation and scale kept as plain values.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentInternal;
        internal List<Transform> children = new List<Transform>();

        Vector3 _localPosition;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public bool hasChanged { get; set; }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; hasChanged = true; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; hasChanged = true; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; hasChanged = true; } }

        public Vector3 position
        {
            get { return parentInternal == null ? _localPosition : parentInternal.TransformPoint(_localPosition); }
            set { localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentInternal == null ? _localRotation : parentInternal.rotation * _localRotation; }
            set { localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            // Scales multiply component by component and rotations in the chain are ignored, while
            // Unity derives lossyScale from the world matrix. For example, a child turned 90°
            // about z under a (2,1,1) parent gets about (1,2,1) in Unity but (2,1,1) here.
            get { return parentInternal == null ? _localScale : Vector3.Scale(parentInternal.lossyScale, _localScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        /// <summary>
        /// The point is scaled by lossyScale and then rotated. Under a rotated ancestor with
        /// non-uniform scale, this misses the skew that Unity's full local-to-world matrix keeps.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public void Translate(Vector3 translation) { position += rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation; else Translate(translation);
        }

        public void Rotate(Vector3 eulers) { localRotation = _localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { localRotation = _localRotation * Quaternion.AngleAxis(angle, axis); }

        // -- hierarchy

        public Transform parent { get { return parentInternal; } set { SetParent(value, true); } }

        public Transform root { get { var t = this; while (t.parentInternal != null) t = t.parentInternal; return t; } }

        public int childCount { get { return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentInternal) return;
            var pos = position; var rot = rotation; var scale = lossyScale;
            var before = Scene.ActivityOf(go);
            if (parentInternal != null) parentInternal.children.Remove(this);
            parentInternal = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            hasChanged = true;
            Scene.ApplyActivity(before);
        }

        // a placeholder makes the children asked by number (the count of its art's children is unknown:
        // asked for one of none, it makes the first)
        public Transform GetChild(int index)
        {
            if (go.placeholder)
            {
                if (index < 0 && children.Count == 0) index = 0;
                while (children.Count <= index) MakePlaceholderChild(children.Count.ToString());
            }
            // On a non-placeholder, a bad index throws the list's ArgumentOutOfRangeException,
            // where Unity throws a UnityException.
            return children[index];
        }

        Transform MakePlaceholderChild(string part)
        {
            var g = new GameObject(part, go.asset) { placeholder = true };
            g.transform.parentInternal = this;
            children.Add(g.transform);
            if (!g.asset) Scene.ApplyActivity(new List<KeyValuePair<GameObject, bool>> { new KeyValuePair<GameObject, bool>(g, false) });
            return g.transform;
        }

        // the child at the end of a '/' separated path; a placeholder makes the missing ones
        public Transform Find(string n)
        {
            if (n == null) return null;
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.children.FirstOrDefault(c => !c.destroyed && c.go.name == part);
                if (next == null)
                {
                    if (!t.go.placeholder) return null;
                    next = t.MakePlaceholderChild(part);
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n) { return Find(n); }

        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place here, whereas Unity reorders the scene's root objects.
            if (parentInternal == null) return;
            var list = parentInternal.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        // "Root/Child/Leaf": the names from the root down to this object
        public string GetPath()
        {
            var names = new List<string>();
            for (var t = this; t != null; t = t.parentInternal) names.Add(t.go.name);
            names.Reverse();
            return string.Join("/", names);
        }

        internal virtual void CopyValuesFrom(Transform src)
        {
            _localPosition = src._localPosition;
            _localRotation = src._localRotation;
            _localScale = src._localScale;
        }
    }

    public enum Space { World = 0, Self = 1 }
}
