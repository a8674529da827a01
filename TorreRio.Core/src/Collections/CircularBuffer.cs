using System.Collections;
using System.Collections.Generic;

namespace TorreRio.Core.Collections
{
    /// <summary>
    /// Keeps the newest items up to its capacity, dropping the oldest; enumerates front (newest)
    /// to back.
    /// </summary>
    public class CircularBuffer<T> : IEnumerable<T>
    {
        private readonly LinkedList<T> _items = new LinkedList<T>();
        private readonly int _capacity;

        public CircularBuffer(int capacity)
        {
            _capacity = capacity;
        }

        public bool IsEmpty => _items.Count == 0;

        public T Front()
        {
            return _items.First.Value;
        }

        public void PushFront(T item)
        {
            _items.AddFirst(item);
            if (_items.Count > _capacity)
            {
                _items.RemoveLast();
            }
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
