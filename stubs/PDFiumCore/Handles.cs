// Replaces the PDFiumCore binding, which NuGet does not serve here: the engine's opaque handle types.
using System;

namespace PDFiumCore {
    /// <summary>
    /// An engine handle holding its native pointer. A null native pointer gives no object, so
    /// callers can test the handle against null.
    /// </summary>
    internal abstract class NativeHandle {
        public IntPtr __Instance { get; private set; }

        internal static T __CreateInstance<T>(IntPtr native) where T : NativeHandle, new() {
            return native == IntPtr.Zero ? null : new T { __Instance = native };
        }
    }

    internal static class NativeHandleExtensions {
        /// <summary>
        /// The pointer to hand to the engine; a missing handle goes as a null pointer.
        /// </summary>
        internal static IntPtr Ptr(this NativeHandle handle) {
            return handle == null ? IntPtr.Zero : handle.__Instance;
        }
    }

    internal sealed class FpdfDocumentT : NativeHandle { }
    internal sealed class FpdfPageT : NativeHandle { }
    internal sealed class FpdfTextpageT : NativeHandle { }
    internal sealed class FpdfBitmapT : NativeHandle { }
    internal sealed class FpdfAnnotationT : NativeHandle { }
    internal sealed class FpdfPageobjectT : NativeHandle { }
    internal sealed class FpdfAttachmentT : NativeHandle { }
    internal sealed class FpdfLinkT : NativeHandle { }
    internal sealed class FpdfDestT : NativeHandle { }
    internal sealed class FpdfActionT : NativeHandle { }
    internal sealed class FpdfPagelinkT : NativeHandle { }
}
