// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of
// public/fpdf_transformpage.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    /// <summary>
    /// The box getters and setters take left, bottom, right, top.
    /// </summary>
    internal static class fpdf_transformpage {
        public static int FPDFPageGetMediaBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top) =>
            __Internal.FPDFPageGetMediaBox(page.Ptr(), ref left, ref bottom, ref right, ref top);

        public static void FPDFPageSetMediaBox(FpdfPageT page, float left, float bottom, float right, float top) =>
            __Internal.FPDFPageSetMediaBox(page.Ptr(), left, bottom, right, top);

        public static int FPDFPageGetCropBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top) =>
            __Internal.FPDFPageGetCropBox(page.Ptr(), ref left, ref bottom, ref right, ref top);

        public static void FPDFPageSetCropBox(FpdfPageT page, float left, float bottom, float right, float top) =>
            __Internal.FPDFPageSetCropBox(page.Ptr(), left, bottom, right, top);

        public static int FPDFPageGetBleedBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top) =>
            __Internal.FPDFPageGetBleedBox(page.Ptr(), ref left, ref bottom, ref right, ref top);

        public static void FPDFPageSetBleedBox(FpdfPageT page, float left, float bottom, float right, float top) =>
            __Internal.FPDFPageSetBleedBox(page.Ptr(), left, bottom, right, top);

        public static int FPDFPageGetTrimBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top) =>
            __Internal.FPDFPageGetTrimBox(page.Ptr(), ref left, ref bottom, ref right, ref top);

        public static void FPDFPageSetTrimBox(FpdfPageT page, float left, float bottom, float right, float top) =>
            __Internal.FPDFPageSetTrimBox(page.Ptr(), left, bottom, right, top);

        public static int FPDFPageGetArtBox(FpdfPageT page, ref float left, ref float bottom, ref float right, ref float top) =>
            __Internal.FPDFPageGetArtBox(page.Ptr(), ref left, ref bottom, ref right, ref top);

        public static void FPDFPageSetArtBox(FpdfPageT page, float left, float bottom, float right, float top) =>
            __Internal.FPDFPageSetArtBox(page.Ptr(), left, bottom, right, top);

        public static int FPDFPageTransFormWithClip(FpdfPageT page, FS_MATRIX_ matrix, FS_RECTF_ clipRect) =>
            __Internal.FPDFPageTransFormWithClip(page.Ptr(), matrix, clipRect);

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetMediaBox")]
            internal static extern int FPDFPageGetMediaBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_SetMediaBox")]
            internal static extern void FPDFPageSetMediaBox(IntPtr page, float left, float bottom, float right, float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetCropBox")]
            internal static extern int FPDFPageGetCropBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_SetCropBox")]
            internal static extern void FPDFPageSetCropBox(IntPtr page, float left, float bottom, float right, float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetBleedBox")]
            internal static extern int FPDFPageGetBleedBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_SetBleedBox")]
            internal static extern void FPDFPageSetBleedBox(IntPtr page, float left, float bottom, float right, float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetTrimBox")]
            internal static extern int FPDFPageGetTrimBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_SetTrimBox")]
            internal static extern void FPDFPageSetTrimBox(IntPtr page, float left, float bottom, float right, float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetArtBox")]
            internal static extern int FPDFPageGetArtBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_SetArtBox")]
            internal static extern void FPDFPageSetArtBox(IntPtr page, float left, float bottom, float right, float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_TransFormWithClip")]
            internal static extern int FPDFPageTransFormWithClip(IntPtr page, [In] FS_MATRIX_ matrix, [In] FS_RECTF_ clipRect);
        }
    }
}
