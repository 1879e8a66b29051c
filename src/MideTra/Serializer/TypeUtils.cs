/*
 * Reflection helpers: an object's public instance fields of a given type (in declaration order),
 * creating, collecting or clearing them; and type lookup by name for the Serializer.
 */
namespace MideTra.Serializer
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public static class TypeUtils
    {
        private static List<FieldInfo> FieldsOfType<T>(object obj)
        {
            var result = new List<FieldInfo>();
            foreach (var field in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(T).IsAssignableFrom(field.FieldType)) { result.Add(field); }
            }
            return result;
        }

        // the public fields whose declared type is T or derives from it
        public static List<MemberInfo> GetMembersByType<T>(object obj)
        {
            return FieldsOfType<T>(obj).ConvertAll(f => (MemberInfo) f);
        }

        public static object GetValue(MemberInfo member, object obj)
        {
            var field = member as FieldInfo;
            if (field != null) { return field.GetValue(obj); }
            var prop = member as PropertyInfo;
            return prop != null ? prop.GetValue(obj, null) : null;
        }

        public static void SetValue(MemberInfo member, object obj, object value)
        {
            var field = member as FieldInfo;
            if (field != null) { field.SetValue(obj, value); return; }
            var prop = member as PropertyInfo;
            if (prop != null) { prop.SetValue(obj, value, null); }
        }

        // fills each such field with a new instance of its declared type
        public static void MakeMemberInstances<T>(object obj)
        {
            foreach (var field in FieldsOfType<T>(obj))
            {
                field.SetValue(obj, Activator.CreateInstance(field.FieldType));
            }
        }

        // the values of those fields, nulls left out
        public static List<T> GetMemberInstances<T>(object obj)
        {
            var result = new List<T>();
            foreach (var field in FieldsOfType<T>(obj))
            {
                object value = field.GetValue(obj);
                if (value != null) { result.Add((T) value); }
            }
            return result;
        }

        public static void RemoveMemberInstances<T>(object obj)
        {
            foreach (var field in FieldsOfType<T>(obj))
            {
                if (!field.FieldType.IsValueType) { field.SetValue(obj, null); }
            }
        }

        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // a type by its full name (nested types with '+'), searched in every loaded assembly
        public static Type FindType(string fullname)
        {
            Type type;
            lock (s_types)
            {
                if (s_types.TryGetValue(fullname, out type)) { return type; }
            }
            type = Type.GetType(fullname);
            if (type == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(fullname);
                    if (type != null) { break; }
                }
            }
            lock (s_types)
            {
                s_types[fullname] = type;
            }
            return type;
        }
    }
}
