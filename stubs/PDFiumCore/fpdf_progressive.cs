// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of
// public/fpdf_progressive.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_progressive {
        /// <summary>
        /// In this stub a null pause throws NullReferenceException, here and in
        /// FPDF_RenderPageContinue, whereas PDFiumCore passes a null pointer.
        /// </summary>
        public static int FPDF_RenderPageBitmapStart(FpdfBitmapT bitmap, FpdfPageT page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags, IFSDK_PAUSE pause) =>
            __Internal.FPDF_RenderPageBitmapStart(bitmap.Ptr(), page.Ptr(), start_x, start_y, size_x, size_y, rotate, flags, pause.__Instance);

        public static int FPDF_RenderPageContinue(FpdfPageT page, IFSDK_PAUSE pause) => __Internal.FPDF_RenderPageContinue(page.Ptr(), pause.__Instance);

        public static void FPDF_RenderPageClose(FpdfPageT page) => __Internal.FPDF_RenderPageClose(page.Ptr());

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDF_RenderPageBitmap_Start")]
            internal static extern int FPDF_RenderPageBitmapStart(IntPtr bitmap, IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags, IntPtr pause);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDF_RenderPage_Continue")]
            internal static extern int FPDF_RenderPageContinue(IntPtr page, IntPtr pause);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDF_RenderPage_Close")]
            internal static extern void FPDF_RenderPageClose(IntPtr page);
        }
    }
}
