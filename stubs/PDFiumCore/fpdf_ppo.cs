// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_ppo.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_ppo {
        public static int FPDF_ImportPages(FpdfDocumentT dest_doc, FpdfDocumentT src_doc, string pagerange, int index) =>
            __Internal.FPDF_ImportPages(dest_doc.Ptr(), src_doc.Ptr(), pagerange, index);

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_ImportPages(IntPtr dest_doc, IntPtr src_doc, [MarshalAs(UnmanagedType.LPUTF8Str)] string pagerange, int index);
        }
    }
}
