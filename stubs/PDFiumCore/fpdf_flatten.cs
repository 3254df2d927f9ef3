// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_flatten.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_flatten {
        public static int FPDFPageFlatten(FpdfPageT page, int nFlag) => __Internal.FPDFPageFlatten(page.Ptr(), nFlag);

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_Flatten")]
            internal static extern int FPDFPageFlatten(IntPtr page, int nFlag);
        }
    }
}
