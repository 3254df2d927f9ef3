// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_doc.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_doc {
        public static uint FPDF_GetMetaText(FpdfDocumentT document, string tag, IntPtr buffer, uint buflen) =>
            (uint)__Internal.FPDF_GetMetaText(document.Ptr(), tag, buffer, buflen);

        public static int FPDFDestGetDestPageIndex(FpdfDocumentT document, FpdfDestT dest) => __Internal.FPDFDestGetDestPageIndex(document.Ptr(), dest.Ptr());

        public static int FPDFDestGetLocationInPage(FpdfDestT dest, ref int hasXVal, ref int hasYVal, ref int hasZoomVal, ref float x, ref float y, ref float zoom) =>
            __Internal.FPDFDestGetLocationInPage(dest.Ptr(), ref hasXVal, ref hasYVal, ref hasZoomVal, ref x, ref y, ref zoom);

        public static FpdfLinkT FPDFLinkGetLinkAtPoint(FpdfPageT page, double x, double y) =>
            NativeHandle.__CreateInstance<FpdfLinkT>(__Internal.FPDFLinkGetLinkAtPoint(page.Ptr(), x, y));

        public static int FPDFLinkGetAnnotRect(FpdfLinkT link_annot, FS_RECTF_ rect) => __Internal.FPDFLinkGetAnnotRect(link_annot.Ptr(), rect);

        public static FpdfDestT FPDFLinkGetDest(FpdfDocumentT document, FpdfLinkT link) =>
            NativeHandle.__CreateInstance<FpdfDestT>(__Internal.FPDFLinkGetDest(document.Ptr(), link.Ptr()));

        public static FpdfActionT FPDFLinkGetAction(FpdfLinkT link) => NativeHandle.__CreateInstance<FpdfActionT>(__Internal.FPDFLinkGetAction(link.Ptr()));

        public static FpdfDestT FPDFActionGetDest(FpdfDocumentT document, FpdfActionT action) =>
            NativeHandle.__CreateInstance<FpdfDestT>(__Internal.FPDFActionGetDest(document.Ptr(), action.Ptr()));

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern ulong FPDF_GetMetaText(IntPtr document, [MarshalAs(UnmanagedType.LPUTF8Str)] string tag, IntPtr buffer, ulong buflen);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFDest_GetDestPageIndex")]
            internal static extern int FPDFDestGetDestPageIndex(IntPtr document, IntPtr dest);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFDest_GetLocationInPage")]
            internal static extern int FPDFDestGetLocationInPage(IntPtr dest, ref int hasXVal, ref int hasYVal, ref int hasZoomVal, ref float x, ref float y, ref float zoom);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_GetLinkAtPoint")]
            internal static extern IntPtr FPDFLinkGetLinkAtPoint(IntPtr page, double x, double y);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_GetAnnotRect")]
            internal static extern int FPDFLinkGetAnnotRect(IntPtr link_annot, [Out] FS_RECTF_ rect);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_GetDest")]
            internal static extern IntPtr FPDFLinkGetDest(IntPtr document, IntPtr link);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFLink_GetAction")]
            internal static extern IntPtr FPDFLinkGetAction(IntPtr link);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAction_GetDest")]
            internal static extern IntPtr FPDFActionGetDest(IntPtr document, IntPtr action);
        }
    }
}
