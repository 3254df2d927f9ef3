// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdf_edit.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_edit {
        public static FpdfDocumentT FPDF_CreateNewDocument() => NativeHandle.__CreateInstance<FpdfDocumentT>(__Internal.FPDF_CreateNewDocument());

        public static FpdfPageT FPDFPageNew(FpdfDocumentT document, int page_index, double width, double height) =>
            NativeHandle.__CreateInstance<FpdfPageT>(__Internal.FPDFPageNew(document.Ptr(), page_index, width, height));

        public static void FPDFPageDelete(FpdfDocumentT document, int page_index) => __Internal.FPDFPageDelete(document.Ptr(), page_index);

        public static int FPDFPageGenerateContent(FpdfPageT page) => __Internal.FPDFPageGenerateContent(page.Ptr());

        public static int FPDFPageGetRotation(FpdfPageT page) => __Internal.FPDFPageGetRotation(page.Ptr());

        public static void FPDFPageSetRotation(FpdfPageT page, int rotate) => __Internal.FPDFPageSetRotation(page.Ptr(), rotate);

        public static int FPDFPageHasTransparency(FpdfPageT page) => __Internal.FPDFPageHasTransparency(page.Ptr());

        public static void FPDFPageTransformAnnots(FpdfPageT page, double a, double b, double c, double d, double e, double f) =>
            __Internal.FPDFPageTransformAnnots(page.Ptr(), a, b, c, d, e, f);

        public static int FPDFPageCountObjects(FpdfPageT page) => __Internal.FPDFPageCountObjects(page.Ptr());

        public static FpdfPageobjectT FPDFPageGetObject(FpdfPageT page, int index) =>
            NativeHandle.__CreateInstance<FpdfPageobjectT>(__Internal.FPDFPageGetObject(page.Ptr(), index));

        public static int FPDFPageObjGetType(FpdfPageobjectT page_object) => __Internal.FPDFPageObjGetType(page_object.Ptr());

        public static int FPDFPageObjGetMatrix(FpdfPageobjectT page_object, FS_MATRIX_ matrix) => __Internal.FPDFPageObjGetMatrix(page_object.Ptr(), matrix);

        public static int FPDFPageObjSetMatrix(FpdfPageobjectT page_object, FS_MATRIX_ matrix) => __Internal.FPDFPageObjSetMatrix(page_object.Ptr(), matrix);

        public static int FPDFPageObjGetStrokeColor(FpdfPageobjectT page_object, ref uint R, ref uint G, ref uint B, ref uint A) =>
            __Internal.FPDFPageObjGetStrokeColor(page_object.Ptr(), ref R, ref G, ref B, ref A);

        public static int FPDFPageObjSetStrokeColor(FpdfPageobjectT page_object, uint R, uint G, uint B, uint A) =>
            __Internal.FPDFPageObjSetStrokeColor(page_object.Ptr(), R, G, B, A);

        public static int FPDFPageObjGetFillColor(FpdfPageobjectT page_object, ref uint R, ref uint G, ref uint B, ref uint A) =>
            __Internal.FPDFPageObjGetFillColor(page_object.Ptr(), ref R, ref G, ref B, ref A);

        public static int FPDFPageObjSetFillColor(FpdfPageobjectT page_object, uint R, uint G, uint B, uint A) =>
            __Internal.FPDFPageObjSetFillColor(page_object.Ptr(), R, G, B, A);

        public static int FPDFPageObjGetBounds(FpdfPageobjectT page_object, ref float left, ref float bottom, ref float right, ref float top) =>
            __Internal.FPDFPageObjGetBounds(page_object.Ptr(), ref left, ref bottom, ref right, ref top);

        public static uint FPDFTextObjGetText(FpdfPageobjectT text_object, FpdfTextpageT text_page, ref ushort buffer, uint length) =>
            (uint)__Internal.FPDFTextObjGetText(text_object.Ptr(), text_page.Ptr(), ref buffer, length);

        public static int FPDFTextSetText(FpdfPageobjectT text_object, ref ushort text) => __Internal.FPDFTextSetText(text_object.Ptr(), ref text);

        public static FpdfBitmapT FPDFImageObjGetBitmap(FpdfPageobjectT image_object) =>
            NativeHandle.__CreateInstance<FpdfBitmapT>(__Internal.FPDFImageObjGetBitmap(image_object.Ptr()));

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr FPDF_CreateNewDocument();

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_New")]
            internal static extern IntPtr FPDFPageNew(IntPtr document, int page_index, double width, double height);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_Delete")]
            internal static extern void FPDFPageDelete(IntPtr document, int page_index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GenerateContent")]
            internal static extern int FPDFPageGenerateContent(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetRotation")]
            internal static extern int FPDFPageGetRotation(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_SetRotation")]
            internal static extern void FPDFPageSetRotation(IntPtr page, int rotate);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_HasTransparency")]
            internal static extern int FPDFPageHasTransparency(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_TransformAnnots")]
            internal static extern void FPDFPageTransformAnnots(IntPtr page, double a, double b, double c, double d, double e, double f);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_CountObjects")]
            internal static extern int FPDFPageCountObjects(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPage_GetObject")]
            internal static extern IntPtr FPDFPageGetObject(IntPtr page, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_GetType")]
            internal static extern int FPDFPageObjGetType(IntPtr page_object);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_GetMatrix")]
            internal static extern int FPDFPageObjGetMatrix(IntPtr page_object, [Out] FS_MATRIX_ matrix);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_SetMatrix")]
            internal static extern int FPDFPageObjSetMatrix(IntPtr page_object, [In] FS_MATRIX_ matrix);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_GetStrokeColor")]
            internal static extern int FPDFPageObjGetStrokeColor(IntPtr page_object, ref uint R, ref uint G, ref uint B, ref uint A);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_SetStrokeColor")]
            internal static extern int FPDFPageObjSetStrokeColor(IntPtr page_object, uint R, uint G, uint B, uint A);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_GetFillColor")]
            internal static extern int FPDFPageObjGetFillColor(IntPtr page_object, ref uint R, ref uint G, ref uint B, ref uint A);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_SetFillColor")]
            internal static extern int FPDFPageObjSetFillColor(IntPtr page_object, uint R, uint G, uint B, uint A);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFPageObj_GetBounds")]
            internal static extern int FPDFPageObjGetBounds(IntPtr page_object, ref float left, ref float bottom, ref float right, ref float top);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFTextObj_GetText")]
            internal static extern ulong FPDFTextObjGetText(IntPtr text_object, IntPtr text_page, ref ushort buffer, ulong length);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFText_SetText")]
            internal static extern int FPDFTextSetText(IntPtr text_object, ref ushort text);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFImageObj_GetBitmap")]
            internal static extern IntPtr FPDFImageObjGetBitmap(IntPtr image_object);
        }
    }
}
