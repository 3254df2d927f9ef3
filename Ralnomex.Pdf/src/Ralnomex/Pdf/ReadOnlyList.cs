using System.Collections;
using System.Collections.Generic;

namespace Ralnomex.Pdf
{
    /// <summary>
    /// A read-only list over Items. Count, the indexer and enumeration all go through GetCount and
    /// GetItem, so derived classes decide when Items is filled.
    /// </summary>
    public abstract class ReadOnlyList<T> : IReadOnlyList<T>
    {
        protected List<T> Items { get; } = new List<T>();

        public int Count => GetCount();

        public T this[int index] => GetItem(index);

        protected virtual int GetCount()
        {
            return Items.Count;
        }

        protected virtual T GetItem(int index)
        {
            return Items[index];
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0; i < Count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
