// Stand-in for the Unity engine: what the art of a placeholder prefab holds where a job needs it, stated in
// StreamingAssets/Prefabs.txt and read when Resources makes the placeholder. A line that starts a block names
// the prefab's resource path; its indented lines read "child path: type field=value ...", where the type is a
// component's full name (the child carries one of it) or UnityEngine.GameObject (the child itself).
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    internal static class PrefabData
    {
        static string[] s_lines;

        internal static GameObject Apply(GameObject prefab, string path)
        {
            bool mine = false;
            if (s_lines == null) s_lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Prefabs.txt"));
            foreach (var line in s_lines)
            {
                if (line.Trim().Length == 0 || line[0] == '#') continue;
                if (!char.IsWhiteSpace(line[0])) { mine = line.Trim() == path; continue; }
                if (!mine) continue;
                int colon = line.IndexOf(':');
                var child = prefab.transform.Find(line.Substring(0, colon).Trim()).gameObject;
                var words = line.Substring(colon + 1).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(words[0])).First(t => t != null);
                object target = type == typeof(GameObject) ? child : (object)child.GetComponent(type);
                foreach (var pair in words.Skip(1))
                {
                    var kv = pair.Split('=');
                    var field = type.GetField(kv[0]);
                    var property = type.GetProperty(kv[0]);
                    var vtype = field != null ? field.FieldType : property.PropertyType;
                    object value = vtype.IsEnum ? Enum.Parse(vtype, kv[1]) : Convert.ChangeType(kv[1], vtype, CultureInfo.InvariantCulture);
                    if (field != null) field.SetValue(target, value); else property.SetValue(target, value);
                }
            }
            return prefab;
        }
    }
}
