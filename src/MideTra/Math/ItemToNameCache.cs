/*
 * Caches the names of items (such as enum values) by their integer id, so that turning an item into
 * its name makes the string once.
 */
namespace MideTra.Math
{
    using System;
    using System.Collections.Generic;

    public class ItemToNameCache<T>
    {
        private readonly Func<T, int> _toId;
        private readonly Func<T, string> _toName;
        private readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        public ItemToNameCache(Func<T, int> toId, Func<T, string> toName)
        {
            _toId = toId;
            _toName = toName;
        }

        public string ToCachedString(T item)
        {
            int id = _toId(item);
            string name;
            if (!_names.TryGetValue(id, out name))
            {
                name = _toName(item);
                _names[id] = name;
            }
            return name;
        }
    }
}
