/*
 * A pool of reusable objects: Allocate hands out a free one (or a new one), Free resets it and takes
 * it back. Release drops the free objects.
 */
namespace MideTra.Utils
{
    using System.Collections.Generic;

    public class ObjectPool<T> where T : class, IObjectPoolElement, new()
    {
        private Stack<T> _free = new Stack<T>();

        public void Initialize()
        {
            _free.Clear();
        }

        public void Release()
        {
            _free.Clear();
        }

        public T Allocate()
        {
            return _free.Count > 0 ? _free.Pop() : new T();
        }

        public void Free(T element)
        {
            if (element == null) { return; }
            element.Reset();
            _free.Push(element);
        }
    }
}
