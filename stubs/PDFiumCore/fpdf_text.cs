// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_text.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_text {
        public static FpdfTextpageT FPDFTextLoadPage(FpdfPageT page) => NativeHandle.__CreateInstance<FpdfTextpageT>(__Internal.FPDFTextLoadPage(page.Ptr()));

        public static void FPDFTextClosePage(FpdfTextpageT text_page) => __Internal.FPDFTextClosePage(text_page.Ptr());

        public static int FPDFTextCountChars(FpdfTextpageT text_page) => __Internal.FPDFTextCountChars(text_page.Ptr());

        public static uint FPDFTextGetUnicode(FpdfTextpageT text_page, int index) => __Internal.FPDFTextGetUnicode(text_page.Ptr(), index);

        public static double FPDFTextGetFontSize(FpdfTextpageT text_page, int index) => __Internal.FPDFTextGetFontSize(text_page.Ptr(), index);

        /// <summary>
        /// The engine takes left, right, bottom, top.
        /// </summary>
        public static int FPDFTextGetCharBox(FpdfTextpageT text_page, int index, ref double left, ref double right, ref double bottom, ref double top) =>
            __Internal.FPDFTextGetCharBox(text_page.Ptr(), index, ref left, ref right, ref bottom, ref top);

        public static int FPDFTextGetCharIndexAtPos(FpdfTextpageT text_page, double x, double y, double xTolerance, double yTolerance) =>
            __Internal.FPDFTextGetCharIndexAtPos(text_page.Ptr(), x, y, xTolerance, yTolerance);

        public static int FPDFTextGetText(FpdfTextpageT text_page, int start_index, int count, ref ushort result) =>
            __Internal.FPDFTextGetText(text_page.Ptr(), start_index, count, ref result);

        public static int FPDFTextCountRects(FpdfTextpageT text_page, int start_index, int count) => __Internal.FPDFTextCountRects(text_page.Ptr(), start_index, count);

        public static int FPDFTextGetRect(FpdfTextpageT text_page, int rect_index, ref double left, ref double top, ref double right, ref double bottom) =>
            __Internal.FPDFTextGetRect(text_page.Ptr(), rect_index, ref left, ref top, ref right, ref bottom);

        public static int FPDFTextGetBoundedText(FpdfTextpageT text_page, double left, double top, double right, double bottom, ref ushort buffer, int buflen) =>
            __Internal.FPDFTextGetBoundedText(text_page.Ptr(), left, top, right, bottom, ref buffer, buflen);

        public static FpdfPagelinkT FPDFLinkLoadWebLinks(FpdfTextpageT text_page) => NativeHandle.__CreateInstance<FpdfPagelinkT>(__Internal.FPDFLinkLoadWebLinks(text_page.Ptr()));

        public static int FPDFLinkCountWebLinks(FpdfPagelinkT link_page) => __Internal.FPDFLinkCountWebLinks(link_page.Ptr());

        public static int FPDFLinkGetURL(FpdfPagelinkT link_page, int link_index, ref ushort buffer, int buflen) =>
            __Internal.FPDFLinkGetURL(link_page.Ptr(), link_index, ref buffer, buflen);

        public static int FPDFLinkCountRects(FpdfPagelinkT link_page, int link_index) => __Internal.FPDFLinkCountRects(link_page.Ptr(), link_index);

        public static int FPDFLinkGetRect(FpdfPagelinkT link_page, int link_index, int rect_index, ref double left, ref double top, ref double right, ref double bottom) =>
            __Internal.FPDFLinkGetRect(link_page.Ptr(), link_index, rect_index, ref left, ref top, ref right, ref bottom);

        public static void FPDFLinkCloseWebLinks(FpdfPagelinkT link_page) => __Internal.FPDFLinkCloseWebLinks(link_page.Ptr());

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_LoadPage")]
            internal static extern IntPtr FPDFTextLoadPage(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_ClosePage")]
            internal static extern void FPDFTextClosePage(IntPtr text_page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_CountChars")]
            internal static extern int FPDFTextCountChars(IntPtr text_page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetUnicode")]
            internal static extern uint FPDFTextGetUnicode(IntPtr text_page, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetFontSize")]
            internal static extern double FPDFTextGetFontSize(IntPtr text_page, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetCharBox")]
            internal static extern int FPDFTextGetCharBox(IntPtr text_page, int index, ref double left, ref double right, ref double bottom, ref double top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetCharIndexAtPos")]
            internal static extern int FPDFTextGetCharIndexAtPos(IntPtr text_page, double x, double y, double xTolerance, double yTolerance);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetText")]
            internal static extern int FPDFTextGetText(IntPtr text_page, int start_index, int count, ref ushort result);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_CountRects")]
            internal static extern int FPDFTextCountRects(IntPtr text_page, int start_index, int count);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetRect")]
            internal static extern int FPDFTextGetRect(IntPtr text_page, int rect_index, ref double left, ref double top, ref double right, ref double bottom);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_GetBoundedText")]
            internal static extern int FPDFTextGetBoundedText(IntPtr text_page, double left, double top, double right, double bottom, ref ushort buffer, int buflen);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_LoadWebLinks")]
            internal static extern IntPtr FPDFLinkLoadWebLinks(IntPtr text_page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_CountWebLinks")]
            internal static extern int FPDFLinkCountWebLinks(IntPtr link_page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_GetURL")]
            internal static extern int FPDFLinkGetURL(IntPtr link_page, int link_index, ref ushort buffer, int buflen);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_CountRects")]
            internal static extern int FPDFLinkCountRects(IntPtr link_page, int link_index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_GetRect")]
            internal static extern int FPDFLinkGetRect(IntPtr link_page, int link_index, int rect_index, ref double left, ref double top, ref double right, ref double bottom);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_CloseWebLinks")]
            internal static extern void FPDFLinkCloseWebLinks(IntPtr link_page);
        }
    }
}
