using System;

namespace Ralnomex.Pdf
{
    /// <summary>
    /// Children of a native object. Items holds one slot per native child, filled with null once
    /// by InitItems; a child is made by CreateItemAtIndex the first time it is reached, and its
    /// position in Items is its native index.
    /// </summary>
    public abstract class HandleObjectCollection<T> : ReadOnlyList<T>, IDisposable where T : class, IDisposable
    {
        #region Fields

        private bool _isInitialized;
        private bool _disposed;

        #endregion

        #region Methods

        protected override int GetCount()
        {
            InitItems();
            return Items.Count;
        }

        protected override T GetItem(int index)
        {
            InitItems();
            return Items[index] ?? (Items[index] = CreateItemAtIndex(index));
        }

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
