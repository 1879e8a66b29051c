/*
 * A pool of objects of any type, made by the factory given to Initialize and cleared by its reset
 * callback when they are freed.
 */
namespace MideTra.Utils
{
    using System;
    using System.Collections.Generic;

    public class ObjectPoolResettable<T> where T : class
    {
        private Stack<T> _free = new Stack<T>();
        private Func<T> _factory;
        private Action<T> _reset;

        public void Initialize(Func<T> factory, Action<T> reset)
        {
            _factory = factory;
            _reset = reset;
            _free.Clear();
        }

        public void Release()
        {
            _free.Clear();
            _factory = null;
            _reset = null;
        }

        public T Allocate()
        {
            return _free.Count > 0 ? _free.Pop() : _factory();
        }

        public void Free(T element)
        {
            if (element == null) { return; }
            if (_reset != null) { _reset(element); }
            _free.Push(element);
        }
    }
}
