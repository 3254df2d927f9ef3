using System;
using System.Collections;
using System.Collections.Generic;

namespace Ralnomex.Pdf
{
    /// <summary>
    /// Children of a native object. Items holds one slot per native child, filled with null once
    /// by InitItems; a child is made by CreateItemAtIndex the first time it is reached, and its
    /// position in Items is its native index.
    /// </summary>
    public abstract class HandleObjectCollection<T> : IReadOnlyList<T>, IDisposable where T : class, IDisposable
    {
        #region Fields

        private bool _isInitialized;
        private bool _disposed;

        #endregion

        #region Properties

        protected List<T> Items { get; } = new List<T>();

        public int Count
        {
            get
            {
                InitItems();
                return Items.Count;
            }
        }

        public T this[int index]
        {
            get
            {
                InitItems();
                return Items[index] ?? (Items[index] = CreateItemAtIndex(index));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Fills Items on the first call only; later calls leave it as it is.
        /// </summary>
        protected void InitItems()
        {
            if (_isInitialized)
                return;

            _isInitialized = true;
            InitItemsInternal();
        }

        protected abstract void InitItemsInternal();

        protected abstract T CreateItemAtIndex(int index);

        /// <summary>
        /// A child reloading its handle makes the collection live again, so a later Dispose
        /// releases the child once more.
        /// </summary>
        protected void Resurrect()
        {
            _disposed = false;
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

        #endregion

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes the children that exist; Items keeps them, so each reloads on its next use.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    foreach (var item in Items)
                        item?.Dispose();
                }

                _disposed = true;
            }
        }

        #endregion
    }
}
