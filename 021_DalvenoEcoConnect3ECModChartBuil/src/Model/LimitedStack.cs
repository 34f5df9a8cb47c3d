using System;
using System.Collections.Generic;

namespace Dalveno.EcoConnect3.ECModChartBuilder.Model
{
    /// <summary>
    /// A stack holding at most its capacity of items; a push onto a full stack drops the oldest.
    /// </summary>
    public class LimitedStack<T>
    {
        private readonly LinkedList<T> _items = new LinkedList<T>();
        private readonly int _capacity;

        public LimitedStack(int capacity = 20)
        {
            _capacity = capacity;
        }

        public void Push(T item)
        {
            _items.AddFirst(item);
            if (_items.Count > _capacity)
                _items.RemoveLast();
        }

        public T Pop()
        {
            if (_items.Count == 0)
                throw new InvalidOperationException("The stack is empty.");
            var item = _items.First.Value;
            _items.RemoveFirst();
            return item;
        }
    }
}
