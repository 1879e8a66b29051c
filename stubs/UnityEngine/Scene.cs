// Stand-in for the Unity engine: the registry of the live scene (GameObjects, scripts, coroutines,
// invokes, pending destroys) that EngineLoop runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Scene
    {
        internal sealed class PendingInvoke
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal float due;
            internal PendingInvoke(MonoBehaviour owner, string method, float due)
            {
                this.owner = owner; this.method = method; this.due = due;
            }
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static bool sweep;

        internal static void Register(GameObject g) { objects.Add(g); }

        internal static void RegisterBehaviour(MonoBehaviour mb) { behaviours.Add(mb); }

        internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            // Asked for Object, this gives only GameObjects, while Unity returns every loaded
            // object of the type, components included.
            if (type == typeof(GameObject) || type == typeof(Object))
                return Live().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        }

        // drops the scene: its objects count as destroyed (equal to null) without getting any message
        internal static void Reset()
        {
            // Unity sends OnDisable and OnDestroy to the scripts of a scene it unloads; nothing is
            // sent here.
            foreach (var g in objects)
            {
                foreach (var c in g.components) c.destroyed = true;
                g.destroyed = true;
            }
            objects = new List<GameObject>();
            behaviours = new List<MonoBehaviour>();
            coroutines = new List<Coroutine>();
            invokes = new List<PendingInvoke>();
            pendingDestroys = new List<KeyValuePair<Object, float>>();
            sweep = false;
        }

        // -- activation

        // the subtree of g with whether each was active in the hierarchy, to compare after a change
        internal static List<KeyValuePair<GameObject, bool>> ActivityOf(GameObject g)
        {
            var list = new List<KeyValuePair<GameObject, bool>>();
            foreach (var d in GameObject.Descendants(g, true)) list.Add(new KeyValuePair<GameObject, bool>(d, d.activeInHierarchy));
            return list;
        }

        // calls Awake/OnEnable on the objects that became active and OnDisable on those that stopped being active
        internal static void ApplyActivity(List<KeyValuePair<GameObject, bool>> before)
        {
            foreach (var kv in before)
            {
                var g = kv.Key;
                bool now = g.activeInHierarchy;
                if (now == kv.Value) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (now)
                    {
                        if (!g.activeInHierarchy) break;
                        mb.DoAwake();
                        if (mb.enabled && g.activeInHierarchy) mb.DoEnable();
                    }
                    else
                    {
                        if (mb.enabled) mb.DoDisable();
                        foreach (var c in coroutines) if (c.owner == mb) c.Stop();
                    }
                }
            }
        }

        // -- destruction

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            var g = obj as GameObject;
            if (g != null) { DestroyGameObject(g, true); return; }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                DestroyComponent(c);
                c.go.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject g, bool top)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy)
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                    if (!mb.destroyed && mb.enabled) mb.DoDisable();
            foreach (var child in g.transform.children.ToArray()) DestroyGameObject(child.go, false);
            foreach (var c in g.components.ToArray()) DestroyComponent(c);
            g.destroyed = true;
            sweep = true;
            if (top && g.transform.parentInternal != null) g.transform.parentInternal.children.Remove(g.transform);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.enabled && c.go.activeInHierarchy) mb.DoDisable();
                if (mb.awoken) Messages.Call(mb, "OnDestroy");
                foreach (var co in coroutines) if (co.owner == mb) co.Stop();
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
            sweep = true;
        }

        // destroys what is due, then drops destroyed objects from the registry
        internal static void ProcessDestroys()
        {
            while (true)
            {
                var due = pendingDestroys.Where(kv => kv.Value <= Time.time).ToList();
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(kv => kv.Value <= Time.time);
                foreach (var kv in due) DestroyNow(kv.Key);
            }
            if (!sweep) return;
            sweep = false;
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        // -- frame phases

        internal static void StepCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) { c.Stop(); continue; }
                if (c.Ready(endOfFrame)) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StepInvokes()
        {
            foreach (var inv in invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList())
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                invokes.Remove(inv);
                Messages.Call(inv.owner, inv.method);
            }
        }
    }
}
