// Replaces the PDFiumCore binding, which NuGet does not serve here: the engine's value structs.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    /// <summary>
    /// Laid out as the engine's FS_RECTF (left, top, right, bottom). A blittable class is pinned
    /// when passed, so the engine reads and writes its fields in place.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class FS_RECTF_ : IDisposable {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public void Dispose() { }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal class FS_MATRIX_ : IDisposable {
        public float A;
        public float B;
        public float C;
        public float D;
        public float E;
        public float F;

        public void Dispose() { }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal class FS_SIZEF_ : IDisposable {
        public float Width;
        public float Height;

        public void Dispose() { }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal class FS_POINTF_ : IDisposable {
        public float X;
        public float Y;

        public void Dispose() { }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal class FS_QUADPOINTSF : IDisposable {
        public float X1;
        public float Y1;
        public float X2;
        public float Y2;
        public float X3;
        public float Y3;
        public float X4;
        public float Y4;

        public void Dispose() { }
    }

    internal class FPDF_SYSTEMTIME {
        /// <summary>
        /// The engine's FPDF_SYSTEMTIME as returned by value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct __Internal {
            internal ushort wYear;
            internal ushort wMonth;
            internal ushort wDayOfWeek;
            internal ushort wDay;
            internal ushort wHour;
            internal ushort wMinute;
            internal ushort wSecond;
            internal ushort wMilliseconds;
        }
    }
}
