/*
 * A stack that tells its elements what happens to them. Push: the old top is deactivated, the new
 * element is added, pushed and activated. Pop: the top is deactivated, removed and popped, and the
 * element below is activated. Enumeration runs from the bottom to the top.
 */
namespace MideTra.Collections
{
    using System.Collections;
    using System.Collections.Generic;

    public class SmartStack<T> : IEnumerable<T> where T : ISmartStackElement
    {
        private readonly List<T> _items = new List<T>();

        public int Count { get { return _items.Count; } }

        public bool IsEmpty { get { return _items.Count == 0; } }

        public T Top { get { return IsEmpty ? default(T) : _items[_items.Count - 1]; } }

        public T Peek()
        {
            return Top;
        }

        public void Push(T element)
        {
            if (!IsEmpty) { Top.OnDeactivated(); }
            _items.Add(element);
            element.OnPushed(this);
            element.OnActivated();
        }

        public T Pop()
        {
            if (IsEmpty) { return default(T); }
            T top = RemoveTop();
            if (!IsEmpty) { Top.OnActivated(); }
            return top;
        }

        // pops the top and pushes element in its place; the element below is not activated between
        public T Replace(T element)
        {
            T top = RemoveTop();
            _items.Add(element);
            element.OnPushed(this);
            element.OnActivated();
            return top;
        }

        // pops every element, top first, without activating the ones below (only the top one is active)
        public void Clear()
        {
            for (bool active = true; !IsEmpty; active = false) { RemoveTop(active); }
        }

        private T RemoveTop(bool active = true)
        {
            if (IsEmpty) { return default(T); }
            T top = Top;
            if (active) { top.OnDeactivated(); }
            _items.RemoveAt(_items.Count - 1);
            top.OnPopped();
            return top;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
