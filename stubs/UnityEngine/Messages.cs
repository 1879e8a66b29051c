// Stand-in for the Unity engine: calls a script's message methods (Awake, Update, ...) by name through
// reflection, private ones and those of base classes too; an exception is logged and the frame goes on.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache0 = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache1 = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        // the parameterless method of that name, or (withArg) one taking a single argument when there is none
        internal static MethodInfo Find(Type type, string name, bool withArg)
        {
            var cache = withArg ? cache1 : cache0;
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (cache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (cand.Name == name && cand.GetParameters().Length <= (withArg ? 1 : 0) && !cand.IsGenericMethodDefinition)
                    {
                        if (m == null || cand.GetParameters().Length == 0) m = cand;
                    }
            cache[key] = m;
            return m;
        }

        // calls a message that takes no argument (Awake, Update, ...)
        internal static object Call(MonoBehaviour mb, string name) { return Invoke(mb, Find(mb.GetType(), name, false), null); }

        // calls a method by name with one argument or none (SendMessage, StartCoroutine by name)
        internal static object CallWithArg(MonoBehaviour mb, string name, object arg) { return Invoke(mb, Find(mb.GetType(), name, true), arg); }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            if (m == null) return null;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }
}
