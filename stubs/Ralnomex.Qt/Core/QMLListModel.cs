// Stands in for QMLListModel of the Qt binding: a plain list that a QML view would show.
using System.Collections;
using System.Collections.Generic;

namespace Ralnomex.Qt.Core
{
    public class QMLListModel<T> : IReadOnlyList<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public void Add(T item)
        {
            _items.Add(item);
        }

        public bool Remove(T item)
        {
            return _items.Remove(item);
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Inserts the items at index; -1 appends them.
        /// </summary>
        public void InsertItems(int index, IEnumerable<T> items)
        {
            _items.InsertRange(index < 0 ? _items.Count : index, items);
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
