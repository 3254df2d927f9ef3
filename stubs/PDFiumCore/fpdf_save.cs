// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_save.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_save {
        /// <summary>
        /// A null pFileWrite throws NullReferenceException here and in FPDF_SaveWithVersion;
        /// PDFiumCore passes a null pointer.
        /// </summary>
        public static int FPDF_SaveAsCopy(FpdfDocumentT document, FPDF_FILEWRITE_ pFileWrite, uint flags) =>
            __Internal.FPDF_SaveAsCopy(document.Ptr(), pFileWrite.__Instance, flags);

        public static int FPDF_SaveWithVersion(FpdfDocumentT document, FPDF_FILEWRITE_ pFileWrite, uint flags, int fileVersion) =>
            __Internal.FPDF_SaveWithVersion(document.Ptr(), pFileWrite.__Instance, flags, fileVersion);

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_SaveAsCopy(IntPtr document, IntPtr pFileWrite, ulong flags);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_SaveWithVersion(IntPtr document, IntPtr pFileWrite, ulong flags, int fileVersion);
        }
    }
}
