/*
 * Starts the native PDFium library once per process on demand, holding the shared Pdfium lock, and
 * PdfLoader.Load calls Initialize before it opens any document.
 */
using System.Runtime.InteropServices;

namespace Ralnomex.Pdf;

internal static class Initializer
{
    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    private static extern void FPDF_InitLibraryWithConfig(ref FPDF_LIBRARY_CONFIG config);

    [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    private static extern void FPDF_DestroyLibrary();

    /// <summary>
    /// Set once initialization has run; IsInitialized only checks whether this is non-null.
    /// </summary>
    private static FPDF_LIBRARY_CONFIG? _config;

    internal static bool IsInitialized => _config != null;

    internal static void Initialize()
    {
        lock (Pdfium._lockObject)
        {
            if (IsInitialized)
                return;

            // Version 2 with every pointer field left zero, so no font paths, isolate or platform
            // are passed to the library.
            var config = new FPDF_LIBRARY_CONFIG
            {
                version = 2,
            };
            _config = config;

            FPDF_InitLibraryWithConfig(ref config);
        }
    }

    private struct FPDF_LIBRARY_CONFIG
    {
        public int version;
        public nint m_pUserFontPaths;
        public nint m_pIsolate;
        public uint m_v8EmbedderSlot;
        public nint m_pPlatform;
    }
}
