/*
 * Turns plain objects into the generic form that SION prints (Hashtable, ArrayList, strings, numbers,
 * bools) and fills objects back from it by reflection. An object is a table of its public fields
 * and public get/set properties; lists, arrays and sets are lists; dictionaries are tables with
 * their keys as text; enums are their names (numbers are read too).
 *
 * Where the declared type of a value is not the type of the object (an interface, an abstract or a
 * base class), the table names the object's class under the key "class": its name alone when it
 * lies in a namespace added with AddImplicitNamespace, else its full name (nested classes as
 * Outer+Inner), e.g. {class: "PeepCountRequirement", type: "Resident", count: 10}.
 */
namespace MideTra.Serializer
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// An instance caches type names and member lists, so reusing it avoids repeating the
    /// reflection; its namespaces decide how class names are read and written.
    /// </summary>
    public class Serializer
    {
        public const string CLASS_KEY = "class";

        private readonly List<string> _implicit = new List<string>();
        /// <summary>
        /// A subset of _implicit: the namespaces whose classes GetTypeName may write by their short
        /// name.
        /// </summary>
        private readonly List<string> _shortNamed = new List<string>();
        /// <summary>
        /// Caches FindType results, misses included as null, until AddImplicitNamespace clears it.
        /// </summary>
        private readonly Dictionary<string, Type> _nameToType = new Dictionary<string, Type>();
        private readonly Dictionary<Type, string> _typeToName = new Dictionary<Type, string>();
        private readonly Dictionary<Type, MemberInfo[]> _members = new Dictionary<Type, MemberInfo[]>();

        // Class names in data are looked up in ns as well. With shortnames, classes of ns are also
        // written by their name alone.
        public void AddImplicitNamespace(string ns, bool shortnames)
        {
            if (!_implicit.Contains(ns)) { _implicit.Add(ns); }
            if (shortnames && !_shortNamed.Contains(ns)) { _shortNamed.Add(ns); }
            // Both name caches are cleared because a new namespace can change what a short name
            // resolves to and which names print short; the member cache does not depend on
            // namespaces.
            _nameToType.Clear();
            _typeToName.Clear();
        }

        #region Type names

        public Type FindType(string name)
        {
            Type type;
            if (_nameToType.TryGetValue(name, out type)) { return type; }
            // The name as given is tried first, then each implicit namespace in the order added,
            // and the first match wins; with namespace Game.Rules added, "PeepCountRequirement" is
            // tried bare and then as "Game.Rules.PeepCountRequirement".
            type = TypeUtils.FindType(name);
            for (int i = 0; type == null && i < _implicit.Count; i++)
            {
                type = TypeUtils.FindType(_implicit[i] + "." + name);
            }
            // A miss is cached too, so an unknown name is not searched for again.
            _nameToType[name] = type;
            return type;
        }

        public string GetTypeName(Type type)
        {
            string name;
            if (_typeToName.TryGetValue(type, out name)) { return name; }
            name = type.FullName;
            string ns = type.Namespace;
            if (ns != null && _shortNamed.Contains(ns))
            {
                // Drops the namespace and its dot, so "Game.Rules.Outer+Inner" becomes
                // "Outer+Inner".
                string shortname = name.Substring(ns.Length + 1);
                // The short name is kept only when FindType maps it back to this same type; if a
                // global or earlier-namespace type wins the lookup, the full name stays, so
                // reading the name back gives this class.
                if (FindType(shortname) == type) { name = shortname; }
            }
            _typeToName[type] = name;
            return name;
        }

        #endregion

        #region Serialize

        // typed: the top table names its class too, so it reads back as that class
        public object Serialize(object obj, bool typed = true)
        {
            // typed uses object as the declared type, so the top table of any class object carries
            // "class"; untyped declares the object's own type, which leaves the top table without
            // it, while nested values still get it wherever their declared type differs.
            return SerializeValue(obj, typed ? typeof(object) : (obj != null ? obj.GetType() : typeof(object)));
        }

        private object SerializeValue(object obj, Type declared)
        {
            if (obj == null) { return null; }
            Type type = obj.GetType();
            // Scalars that SION prints are returned as they are; string is caught here, so it
            // never reaches the IEnumerable case below as a sequence of chars.
            if (obj is string || obj is bool || obj is int || obj is float || obj is double || obj is long) { return obj; }
            if (type.IsEnum) { return obj.ToString(); }
            if (type.IsPrimitive || obj is decimal) { return obj; }
            // A Type value is written as its name, which Deserialize resolves with FindType.
            if (obj is Type) { return GetTypeName((Type) obj); }

            // Dictionaries are tested before IEnumerable because every IDictionary is also
            // enumerable.
            if (obj is IDictionary) { return SerializeDictionary((IDictionary) obj); }
            if (obj is IEnumerable) { return SerializeList((IEnumerable) obj); }
            return SerializeObject(obj, type, declared);
        }

        private Hashtable SerializeDictionary(IDictionary dict)
        {
            // The dictionary's value type becomes the declared type of each value, so values of
            // exactly that type carry no "class"; for a plain Hashtable it is object, and every
            // object value names its class.
            Type valueType = GetDictionaryTypes(dict.GetType())[1];
            var result = new Hashtable();
            foreach (DictionaryEntry entry in dict)
            {
                // Keys become text, enums by name and others in invariant culture; keys with the
                // same text, such as 1 and "1", collapse into one entry, and the later one wins.
                string key = entry.Key is Enum ? entry.Key.ToString() : Convert.ToString(entry.Key, CultureInfo.InvariantCulture);
                result[key] = SerializeValue(entry.Value, valueType);
            }
            return result;
        }

        private ArrayList SerializeList(IEnumerable list)
        {
            // The IEnumerable<T> argument is the declared type of each item; an ArrayList gives
            // object, so its objects name their class.
            Type elementType = GetElementType(list.GetType());
            var result = new ArrayList();
            foreach (var item in list)
            {
                result.Add(SerializeValue(item, elementType));
            }
            return result;
        }

        private Hashtable SerializeObject(object obj, Type type, Type declared)
        {
            var result = new Hashtable();
            // A field declared as an interface that holds a PeepCountRequirement writes its class,
            // while one declared as that exact class does not; a declared value type, including
            // Nullable<T>, whose boxed value has type T, never gets the key.
            if (type != declared && !(declared.IsValueType))
            {
                result[CLASS_KEY] = GetTypeName(type);
            }
            foreach (var member in GetMembers(type))
            {
                var field = member as FieldInfo;
                Type memberType = field != null ? field.FieldType : ((PropertyInfo) member).PropertyType;
                // Every public member is written, with null values as null.
                object value = TypeUtils.GetValue(member, obj);
                result[member.Name] = SerializeValue(value, memberType);
            }
            return result;
        }

        #endregion

        #region Deserialize

        public T Deserialize<T>(object data)
        {
            object result = Deserialize(data, typeof(T));
            // A null result becomes default(T).
            return result == null ? default(T) : (T) result;
        }

        // a null type reads the value as the class its table names (or as its generic form)
        public object Deserialize(object data, Type type)
        {
            if (type == null) { type = typeof(object); }
            if (data == null)
            {
                // Null data gives a default value for plain value types (0, false, a zeroed
                // struct) and null for reference and Nullable types.
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            Type underlying = Nullable.GetUnderlyingType(type);
            // Nullable<T> is read as T.
            if (underlying != null) { type = underlying; }

            // generic forms and values that already fit
            if (type == typeof(object) && !(data is Hashtable && ((Hashtable) data).ContainsKey(CLASS_KEY))) { return data; }
            // Targets of type object, or of these generic container types, take the data as it is,
            // without copying; the exception is a table that names a class, which goes on below.
            if ((type == typeof(Hashtable) || type == typeof(ArrayList) || type == typeof(IDictionary) || type == typeof(IList)
                 || type == typeof(ICollection) || type == typeof(IEnumerable)) && type.IsInstanceOfType(data))
            {
                return data;
            }

            // Any scalar can fill a string as its invariant text, so 5 becomes "5".
            if (type == typeof(string)) { return data is string ? data : Convert.ToString(data, CultureInfo.InvariantCulture); }
            if (type.IsEnum) { return DeserializeEnum(data, type); }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                // bool.Parse takes "true" or "false" in any case; other conversions go through
                // Convert, so an int 3 fills a float as 3f, a double 2.7 fills an int as 3, and
                // 300 into a byte throws OverflowException.
                if (data is string && type == typeof(bool)) { return bool.Parse((string) data); }
                return Convert.ChangeType(data, type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(Type)) { return FindType(Convert.ToString(data, CultureInfo.InvariantCulture)); }

            if (type.IsArray)
            {
                // Arrays need list data and are sized to it; each item is read as the element
                // type.
                var list = AsList(data, type);
                Type elementType = type.GetElementType();
                var array = Array.CreateInstance(elementType, list.Count);
                for (int i = 0; i < list.Count; i++) { array.SetValue(Deserialize(list[i], elementType), i); }
                return array;
            }

            var table = data as Hashtable;
            // A "class" entry overrides the declared type, which must be assignable from it: an
            // interface field may hold any class that implements it, while an unrelated class
            // throws.
            if (table != null && table.ContainsKey(CLASS_KEY))
            {
                string name = Convert.ToString(table[CLASS_KEY], CultureInfo.InvariantCulture);
                Type named = FindType(name);
                if (named == null) { throw new ArgumentException("Serializer: unknown class " + name); }
                if (!type.IsAssignableFrom(named)) { throw new ArgumentException("Serializer: class " + name + " is not a " + type.FullName); }
                type = named;
            }

            // Dictionaries are tested before the interface check, so an interface-typed dictionary
            // target is still filled, as a Hashtable.
            if (typeof(IDictionary).IsAssignableFrom(type)) { return DeserializeDictionary(data, type); }
            // From here on a concrete class is needed, so without a "class" entry an interface or
            // abstract target cannot be built.
            if (type.IsInterface || type.IsAbstract)
            {
                throw new ArgumentException("Serializer: no class given for a value of type " + type.FullName);
            }
            if (typeof(IEnumerable).IsAssignableFrom(type)) { return DeserializeCollection(data, type); }
            return DeserializeObject(data, type);
        }

        private static object DeserializeEnum(object data, Type type)
        {
            var s = data as string;
            if (s != null)
            {
                long number;
                // Numeric text is taken as the value, so "2" gives 2; other text is matched by
                // name ignoring case, so "resident" matches Resident, and an unknown name makes
                // Enum.Parse throw.
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) { return Enum.ToObject(type, number); }
                return Enum.Parse(type, s, true);
            }
            return Enum.ToObject(type, Convert.ToInt64(data, CultureInfo.InvariantCulture));
        }

        private static IList AsList(object data, Type type)
        {
            var list = data as IList;
            if (list == null) { throw new ArgumentException("Serializer: expected a list for " + type.FullName + ", got " + data.GetType().Name); }
            return list;
        }

        private object DeserializeDictionary(object data, Type type)
        {
            var table = data as IDictionary;
            if (table == null) { throw new ArgumentException("Serializer: expected a table for " + type.FullName); }
            if (type.IsInterface) { type = typeof(Hashtable); }
            // The true flag lets a non-public parameterless constructor be used; a type without
            // one throws here.
            var dict = (IDictionary) Activator.CreateInstance(type, true);
            Type[] kv = GetDictionaryTypes(type);
            foreach (DictionaryEntry entry in table)
            {
                // The "class" entry is type information, not a key, except in a plain Hashtable
                // target, where it is kept as data.
                if (entry.Key is string && (string) entry.Key == CLASS_KEY && type != typeof(Hashtable)) { continue; }
                // Keys come back from text into the key type, so "3" becomes 3 for int keys and
                // "Resident" becomes an enum value.
                object key = Deserialize(entry.Key, kv[0]);
                dict[key] = Deserialize(entry.Value, kv[1]);
            }
            return dict;
        }

        private object DeserializeCollection(object data, Type type)
        {
            var list = AsList(data, type);
            Type elementType = GetElementType(type);
            object result = Activator.CreateInstance(type, true);
            var ilist = result as IList;
            // Collections that are not IList, such as HashSet<T>, are filled through a public Add
            // that takes the element type; a type with neither throws.
            MethodInfo add = ilist == null ? type.GetMethod("Add", new[] { elementType }) : null;
            if (ilist == null && add == null) { throw new ArgumentException("Serializer: can't fill a " + type.FullName); }
            foreach (var item in list)
            {
                object value = Deserialize(item, elementType);
                if (ilist != null) { ilist.Add(value); } else { add.Invoke(result, new[] { value }); }
            }
            return result;
        }

        private object DeserializeObject(object data, Type type)
        {
            var table = data as IDictionary;
            if (table == null) { throw new ArgumentException("Serializer: expected a table for " + type.FullName + ", got " + data.GetType().Name); }
            // Members missing from the table keep the values the constructor gave them.
            object obj = Activator.CreateInstance(type, true);
            MemberInfo[] members = GetMembers(type);
            foreach (DictionaryEntry entry in table)
            {
                string key = entry.Key as string;
                if (key == CLASS_KEY) { continue; }
                // An exact name wins first, and case is ignored only if none matches, so the key
                // count fills a member named Count.
                MemberInfo member = FindMember(members, key);
                if (member == null)
                {
                    // Unknown keys are logged and skipped, so data with extra or removed fields
                    // still loads.
                    UnityEngine.Debug.LogWarning("Serializer: " + type.Name + " has no field " + key);
                    continue;
                }
                var field = member as FieldInfo;
                Type memberType = field != null ? field.FieldType : ((PropertyInfo) member).PropertyType;
                try
                {
                    TypeUtils.SetValue(member, obj, Deserialize(entry.Value, memberType));
                }
                catch (Exception e)
                {
                    // If the failure arrives as a TargetInvocationException, its inner exception
                    // is reported instead.
                    if (e is TargetInvocationException && e.InnerException != null) { e = e.InnerException; }
                    // Nested failures chain their prefixes, as in "Serializer: Outer.rule:
                    // Serializer: Inner.count: ...", which gives the path to the bad value.
                    throw new ArgumentException("Serializer: " + type.Name + "." + key + ": " + e.Message, e);
                }
            }
            return obj;
        }

        private static MemberInfo FindMember(MemberInfo[] members, string name)
        {
            if (name == null) { return null; }
            foreach (var m in members) { if (m.Name == name) { return m; } }
            foreach (var m in members) { if (string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase)) { return m; } }
            return null;
        }

        #endregion

        #region Reflection

        // public instance fields that are not readonly, then public properties with a public getter
        // and setter
        private MemberInfo[] GetMembers(Type type)
        {
            MemberInfo[] members;
            if (_members.TryGetValue(type, out members)) { return members; }
            var list = new List<MemberInfo>();
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // The same list serves both writing and reading, so readonly fields, which could
                // not be set back, are left out, and [NonSerialized] fields are left out both
                // ways.
                if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false)) { continue; }
                list.Add(field);
            }
            foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are skipped because they take arguments.
                if (prop.GetIndexParameters().Length > 0) { continue; }
                if (prop.GetGetMethod() == null || prop.GetSetMethod() == null) { continue; }
                list.Add(prop);
            }
            members = list.ToArray();
            // Cached per type for the life of this instance.
            _members[type] = members;
            return members;
        }

        private static Type[] GetDictionaryTypes(Type type)
        {
            foreach (var itf in AllInterfaces(type))
            {
                if (itf.IsGenericType && itf.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    return itf.GetGenericArguments();
                }
            }
            // A dictionary without IDictionary<,>, such as Hashtable, has object keys and values.
            return new[] { typeof(object), typeof(object) };
        }

        private static Type GetElementType(Type type)
        {
            if (type.IsArray) { return type.GetElementType(); }
            foreach (var itf in AllInterfaces(type))
            {
                if (itf.IsGenericType && itf.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return itf.GetGenericArguments()[0];
                }
            }
            return typeof(object);
        }

        private static IEnumerable<Type> AllInterfaces(Type type)
        {
            // GetInterfaces on an interface leaves out the interface itself, so it is yielded
            // first; otherwise a search on IEnumerable<int> would find only IEnumerable and give
            // object.
            if (type.IsInterface) { yield return type; }
            foreach (var itf in type.GetInterfaces()) { yield return itf; }
        }

        #endregion
    }
}
