// Stands in for QQuickItem and QQuickPaintedItem of the Qt binding: a plain stand-in for the QML
// host's items.
using System;
using System.Collections.Generic;
using System.Threading;
using Ralnomex.Qt.Gui;

namespace Ralnomex.Qt.Quick
{
    /// <summary>
    /// Every item carries an id tag, and GetById finds the live item by it. The host sets Width and
    /// Height, which call OnWidthChanged and OnHeightChanged.
    /// </summary>
    public class QQuickItem
    {
        private static readonly Dictionary<string, WeakReference<QQuickItem>> Items = new Dictionary<string, WeakReference<QQuickItem>>();
        private static int _lastId;

        private readonly string _id;
        private float _width;
        private float _height;

        public QQuickItem()
        {
            _id = "item" + Interlocked.Increment(ref _lastId);
            lock (Items)
                Items[_id] = new WeakReference<QQuickItem>(this);
        }

        public string GetId()
        {
            return _id;
        }

        public static QQuickItem GetById(string id)
        {
            lock (Items)
                return id != null && Items.TryGetValue(id, out var item) && item.TryGetTarget(out var target) ? target : null;
        }

        public float Width
        {
            get => _width;
            set
            {
                if (_width == value)
                    return;
                _width = value;
                OnWidthChanged(value);
            }
        }

        public float Height
        {
            get => _height;
            set
            {
                if (_height == value)
                    return;
                _height = value;
                OnHeightChanged(value);
            }
        }

        protected virtual void OnWidthChanged(float width)
        {
        }

        protected virtual void OnHeightChanged(float height)
        {
        }
    }

    public struct TextureSize
    {
        public int Width { get; }
        public int Height { get; }

        public TextureSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// An item the host paints: OnInit runs once as the item is made, as the QML engine does,
    /// Update asks for a repaint through UpdateRequested, and the host calls Paint with a painter
    /// on an image.
    /// </summary>
    public abstract class QQuickPaintedItem : QQuickItem
    {
        public enum RenderTargetEnum
        {
            Image,
            FramebufferObject
        }

        [Flags]
        public enum PerformanceHintEnum
        {
            None = 0
        }

        public event EventHandler UpdateRequested;

        public RenderTargetEnum RenderTarget { get; set; }

        public PerformanceHintEnum PerformanceHints { get; set; }

        public TextureSize TextureSize { get; set; }

        protected QQuickPaintedItem()
        {
            OnInit();
        }

        protected virtual void OnInit()
        {
        }

        public void Update()
        {
            UpdateRequested?.Invoke(this, EventArgs.Empty);
        }

        public abstract void Paint(QPainter painter);
    }

    public abstract class QQuickImageProvider
    {
        public abstract QImage RequestImage(string id, System.Drawing.Size requestedSize);
    }
}
