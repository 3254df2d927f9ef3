// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_annot.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    /// <summary>
    /// This stub wraps only part of fpdf_annot.h, whereas the PDFiumCore binding exposes every call
    /// of that header. For example, FPDFAnnot_AddInkStroke has a native import below but no public
    /// method here.
    /// </summary>
    internal static class fpdf_annot {
        public static int FPDFPageGetAnnotCount(FpdfPageT page) => __Internal.FPDFPageGetAnnotCount(page.Ptr());

        public static FpdfAnnotationT FPDFPageGetAnnot(FpdfPageT page, int index) =>
            NativeHandle.__CreateInstance<FpdfAnnotationT>(__Internal.FPDFPageGetAnnot(page.Ptr(), index));

        public static FpdfAnnotationT FPDFPageCreateAnnot(FpdfPageT page, int subtype) =>
            NativeHandle.__CreateInstance<FpdfAnnotationT>(__Internal.FPDFPageCreateAnnot(page.Ptr(), subtype));

        public static int FPDFPageRemoveAnnot(FpdfPageT page, int index) => __Internal.FPDFPageRemoveAnnot(page.Ptr(), index);

        public static void FPDFPageCloseAnnot(FpdfAnnotationT annot) => __Internal.FPDFPageCloseAnnot(annot.Ptr());

        public static int FPDFAnnotGetSubtype(FpdfAnnotationT annot) => __Internal.FPDFAnnotGetSubtype(annot.Ptr());

        public static int FPDFAnnotGetRect(FpdfAnnotationT annot, FS_RECTF_ rect) => __Internal.FPDFAnnotGetRect(annot.Ptr(), rect);

        public static int FPDFAnnotSetRect(FpdfAnnotationT annot, FS_RECTF_ rect) => __Internal.FPDFAnnotSetRect(annot.Ptr(), rect);

        public static int FPDFAnnotGetColor(FpdfAnnotationT annot, FPDFANNOT_COLORTYPE type, ref uint R, ref uint G, ref uint B, ref uint A) =>
            __Internal.FPDFAnnotGetColor(annot.Ptr(), (int)type, ref R, ref G, ref B, ref A);

        public static int FPDFAnnotSetColor(FpdfAnnotationT annot, FPDFANNOT_COLORTYPE type, uint R, uint G, uint B, uint A) =>
            __Internal.FPDFAnnotSetColor(annot.Ptr(), (int)type, R, G, B, A);

        public static int FPDFAnnotHasKey(FpdfAnnotationT annot, string key) => __Internal.FPDFAnnotHasKey(annot.Ptr(), key);

        public static int FPDFAnnotGetValueType(FpdfAnnotationT annot, string key) => __Internal.FPDFAnnotGetValueType(annot.Ptr(), key);

        public static uint FPDFAnnotGetStringValue(FpdfAnnotationT annot, string key, ref ushort buffer, uint buflen) =>
            (uint)__Internal.FPDFAnnotGetStringValue(annot.Ptr(), key, ref buffer, buflen);

        public static int FPDFAnnotSetStringValue(FpdfAnnotationT annot, string key, ref ushort value) =>
            __Internal.FPDFAnnotSetStringValue(annot.Ptr(), key, ref value);

        public static uint FPDFAnnotGetInkListCount(FpdfAnnotationT annot) => (uint)__Internal.FPDFAnnotGetInkListCount(annot.Ptr());

        /// <summary>
        /// With a null buffer, returns the point count of the path.
        /// </summary>
        public static uint FPDFAnnotGetInkListPath(FpdfAnnotationT annot, uint path_index, FS_POINTF_ buffer, uint length) =>
            (uint)__Internal.FPDFAnnotGetInkListPath(annot.Ptr(), path_index, buffer, length);

        public static int FPDFAnnotRemoveInkList(FpdfAnnotationT annot) => __Internal.FPDFAnnotRemoveInkList(annot.Ptr());

        public static int FPDFAnnotGetBorder(FpdfAnnotationT annot, ref float horizontal_radius, ref float vertical_radius, ref float border_width) =>
            __Internal.FPDFAnnotGetBorder(annot.Ptr(), ref horizontal_radius, ref vertical_radius, ref border_width);

        public static int FPDFAnnotSetBorder(FpdfAnnotationT annot, float horizontal_radius, float vertical_radius, float border_width) =>
            __Internal.FPDFAnnotSetBorder(annot.Ptr(), horizontal_radius, vertical_radius, border_width);

        public static FpdfAttachmentT FPDFAnnotAddFileAttachment(FpdfAnnotationT annot, ref ushort name) =>
            NativeHandle.__CreateInstance<FpdfAttachmentT>(__Internal.FPDFAnnotAddFileAttachment(annot.Ptr(), ref name));

        public static FpdfAttachmentT FPDFAnnotGetFileAttachment(FpdfAnnotationT annot) =>
            NativeHandle.__CreateInstance<FpdfAttachmentT>(__Internal.FPDFAnnotGetFileAttachment(annot.Ptr()));

        public static uint FPDFAnnotGetAP(FpdfAnnotationT annot, int appearanceMode, ref ushort buffer, uint buflen) =>
            (uint)__Internal.FPDFAnnotGetAP(annot.Ptr(), appearanceMode, ref buffer, buflen);

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetAnnotCount")]
            internal static extern int FPDFPageGetAnnotCount(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetAnnot")]
            internal static extern IntPtr FPDFPageGetAnnot(IntPtr page, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_CreateAnnot")]
            internal static extern IntPtr FPDFPageCreateAnnot(IntPtr page, int subtype);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_RemoveAnnot")]
            internal static extern int FPDFPageRemoveAnnot(IntPtr page, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_CloseAnnot")]
            internal static extern void FPDFPageCloseAnnot(IntPtr annot);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetSubtype")]
            internal static extern int FPDFAnnotGetSubtype(IntPtr annot);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetRect")]
            internal static extern int FPDFAnnotGetRect(IntPtr annot, [Out] FS_RECTF_ rect);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_SetRect")]
            internal static extern int FPDFAnnotSetRect(IntPtr annot, [In] FS_RECTF_ rect);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetColor")]
            internal static extern int FPDFAnnotGetColor(IntPtr annot, int type, ref uint R, ref uint G, ref uint B, ref uint A);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_SetColor")]
            internal static extern int FPDFAnnotSetColor(IntPtr annot, int type, uint R, uint G, uint B, uint A);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_HasKey")]
            internal static extern int FPDFAnnotHasKey(IntPtr annot, [MarshalAs(UnmanagedType.LPUTF8Str)] string key);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetValueType")]
            internal static extern int FPDFAnnotGetValueType(IntPtr annot, [MarshalAs(UnmanagedType.LPUTF8Str)] string key);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetStringValue")]
            internal static extern ulong FPDFAnnotGetStringValue(IntPtr annot, [MarshalAs(UnmanagedType.LPUTF8Str)] string key, ref ushort buffer, ulong buflen);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_SetStringValue")]
            internal static extern int FPDFAnnotSetStringValue(IntPtr annot, [MarshalAs(UnmanagedType.LPUTF8Str)] string key, ref ushort value);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetInkListCount")]
            internal static extern ulong FPDFAnnotGetInkListCount(IntPtr annot);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetInkListPath")]
            internal static extern ulong FPDFAnnotGetInkListPath(IntPtr annot, ulong path_index, IntPtr buffer, ulong length);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetInkListPath")]
            internal static extern ulong FPDFAnnotGetInkListPath(IntPtr annot, ulong path_index, [Out] FS_POINTF_ buffer, ulong length);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_AddInkStroke")]
            internal static extern int FPDFAnnotAddInkStroke(IntPtr annot, IntPtr points, ulong point_count);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_RemoveInkList")]
            internal static extern int FPDFAnnotRemoveInkList(IntPtr annot);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetBorder")]
            internal static extern int FPDFAnnotGetBorder(IntPtr annot, ref float horizontal_radius, ref float vertical_radius, ref float border_width);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_SetBorder")]
            internal static extern int FPDFAnnotSetBorder(IntPtr annot, float horizontal_radius, float vertical_radius, float border_width);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_AddFileAttachment")]
            internal static extern IntPtr FPDFAnnotAddFileAttachment(IntPtr annot, ref ushort name);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetFileAttachment")]
            internal static extern IntPtr FPDFAnnotGetFileAttachment(IntPtr annot);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAnnot_GetAP")]
            internal static extern ulong FPDFAnnotGetAP(IntPtr annot, int appearanceMode, ref ushort buffer, ulong buflen);
        }
    }
}
