/*
 * Lists of callbacks with zero to three arguments. Invoke calls them in the order they were added,
 * over a copy of the list, so a callback may add or remove listeners while it runs.
 */
namespace MideTra.Util
{
    using System;
    using System.Collections.Generic;

    public class ListenersBase<T> where T : class
    {
        protected readonly List<T> callbacks = new List<T>();
        private T[] snapshot = new T[0];
        private bool dirty;

        public int Count { get { return callbacks.Count; } }

        public void Add(T callback)
        {
            callbacks.Add(callback);
            dirty = true;
        }

        public void Remove(T callback)
        {
            if (callbacks.Remove(callback)) { dirty = true; }
        }

        public void Clear()
        {
            callbacks.Clear();
            dirty = true;
        }

        protected T[] Snapshot()
        {
            if (dirty)
            {
                snapshot = callbacks.ToArray();
                dirty = false;
            }
            return snapshot;
        }
    }

    public class Listeners : ListenersBase<Action>
    {
        public void Invoke()
        {
            foreach (var cb in Snapshot()) { cb(); }
        }
    }

    public class Listeners<T1> : ListenersBase<Action<T1>>
    {
        public void Invoke(T1 a)
        {
            foreach (var cb in Snapshot()) { cb(a); }
        }
    }

    public class Listeners<T1, T2> : ListenersBase<Action<T1, T2>>
    {
        public void Invoke(T1 a, T2 b)
        {
            foreach (var cb in Snapshot()) { cb(a, b); }
        }
    }

    public class Listeners<T1, T2, T3> : ListenersBase<Action<T1, T2, T3>>
    {
        public void Invoke(T1 a, T2 b, T3 c)
        {
            foreach (var cb in Snapshot()) { cb(a, b, c); }
        }
    }
}
