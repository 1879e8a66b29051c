// Stand-in for the Unity engine: Resources. There is no art, so Load hands out a blank placeholder: a
// GameObject prefab (not in the scene, named after the path's last part) that provides the children and
// components asked of it (holding what StreamingAssets/Prefabs.txt states of it), or a blank named asset
// (sprite, sound, texture, material...). The same path gives the same object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Reset() { loaded.Clear(); }

        static string LastPart(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        public static Object Load(string path) { return Load(path, typeof(GameObject)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            string key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (loaded.TryGetValue(key, out o) && o) return o;
            o = Placeholder(path, systemTypeInstance);
            if (o != null) loaded[key] = o;
            return o;
        }

        static Object Placeholder(string path, Type type)
        {
            string name = LastPart(path);
            if (type == typeof(Object) || type == typeof(GameObject))
                return PrefabData.Apply(new GameObject(name, true) { placeholder = true }, path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Load(path, typeof(GameObject));
                return prefab.GetComponent(type);
            }
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1024, 1024) { name = name };
            if (type == typeof(Material)) return Material.Blank(name);
            if (type.IsAbstract) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return null; }
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }

        public static Object[] LoadAll(string path) { return new Object[0]; }

        public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
