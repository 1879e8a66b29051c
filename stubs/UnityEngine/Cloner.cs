// Stand-in for the Unity engine: the copy made by Object.Instantiate. A GameObject is copied with its
// children and components; component fields are copied shallowly, references to objects of the copied
// hierarchy point at their copies, lists and arrays are new containers, and UnityEvents start empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Transform TransformOf(Object o)
        {
            var g = o as GameObject;
            if (g != null) return g.transform;
            var c = o as Component;
            return c != null ? c.transform : null;
        }

        internal static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            bool asset = parent != null && parent.go.asset;
            var root = CopyTree(srcGo, map, asset);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map)
            {
                var c = kv.Value as Component;
                if (c != null && !(c is Transform)) FixFields(c, map);
            }
            if (parent != null)
            {
                root.transform.parentInternal = parent;
                parent.children.Add(root.transform);
                if (!worldStays) root.transform.CopyValuesFrom(srcGo.transform);
                else
                {
                    // Only the position is kept in world space; rotation and scale keep the
                    // source's local values, whereas Unity keeps the world rotation too.
                    root.transform.localPosition = parent.InverseTransformPoint(srcGo.transform.position);
                }
            }
            if (!root.asset)
            {
                var activity = GameObject.Descendants(root, true).Select(g => new KeyValuePair<GameObject, bool>(g, false)).ToList();
                Scene.ApplyActivity(activity);
            }
            Object result;
            map.TryGetValue(original, out result);
            return result;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, bool asset)
        {
            var dst = new GameObject(src.name, asset);
            dst.placeholder = src.placeholder;
            dst.tag = src.tag;
            dst.layer = src.layer;
            if (!src.activeSelf) dst.SetActive(false);
            dst.transform.CopyValuesFrom(src.transform);
            map[src] = dst;
            map[src.transform] = dst.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)c.ShallowCopy();
                copy.go = dst;
                copy.OnCloned();
                var mb = copy as MonoBehaviour;
                if (mb != null && !asset) Scene.RegisterBehaviour(mb);
                dst.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                if (child.destroyed) continue;
                var d = CopyTree(child.go, map, asset);
                d.transform.parentInternal = dst.transform;
                dst.transform.children.Add(d.transform);
            }
            return dst;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] fs;
            if (fieldCache.TryGetValue(type, out fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            fs = list.ToArray();
            fieldCache[type] = fs;
            return fs;
        }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.Events" && t.Name.StartsWith("UnityEvent")) return true;
            return false;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object;
            Object r;
            return o != null && map.TryGetValue(o, out r) ? r : v;
        }

        static void FixFields(Component c, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, including private and unserialized ones, whereas
            // Unity's copy takes only serialized fields and leaves the rest at their initial
            // values.
            foreach (var f in FieldsOf(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v == null || v is string || f.FieldType.IsValueType) continue;
                var vt = v.GetType();
                if (v is Object) { f.SetValue(c, Remap(v, map)); continue; }
                if (IsUnityEvent(vt))
                {
                    var ctor = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (ctor != null) f.SetValue(c, ctor.Invoke(null));
                    continue;
                }
                if (vt.IsArray)
                {
                    var a = (Array)((Array)v).Clone();
                    for (int i = 0; i < a.Length; i++) { var e = a.GetValue(i); if (e is Object) a.SetValue(Remap(e, map), i); }
                    f.SetValue(c, a);
                }
                else if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(vt);
                    foreach (var e in (IList)v) l.Add(Remap(e, map));
                    f.SetValue(c, l);
                }
                else if (vt.IsGenericType && (vt.GetGenericTypeDefinition() == typeof(Dictionary<,>) || vt.GetGenericTypeDefinition() == typeof(HashSet<>)))
                {
                    // A dictionary or hash set becomes a new container with the same entries, and
                    // those entries are not remapped to their copies.
                    f.SetValue(c, Activator.CreateInstance(vt, v));
                }
            }
        }
    }
}
