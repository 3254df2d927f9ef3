// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of public/fpdfview.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    /// <summary>
    /// Each call goes straight to the engine. C long and FPDF_DWORD are 64-bit on Linux, so the
    /// imports use that width and the wrappers convert to the width the callers pass.
    /// </summary>
    internal static class fpdfview {
        public static uint FPDF_GetLastError() => (uint)__Internal.FPDF_GetLastError();

        public static FpdfDocumentT FPDF_LoadCustomDocument(FPDF_FILEACCESS pFileAccess, string password) =>
            NativeHandle.__CreateInstance<FpdfDocumentT>(__Internal.FPDF_LoadCustomDocument(pFileAccess.__Instance, password));

        public static int FPDF_GetPageCount(FpdfDocumentT document) => __Internal.FPDF_GetPageCount(document.Ptr());

        public static void FPDF_CloseDocument(FpdfDocumentT document) => __Internal.FPDF_CloseDocument(document.Ptr());

        public static int FPDF_GetFileVersion(FpdfDocumentT doc, ref int fileVersion) => __Internal.FPDF_GetFileVersion(doc.Ptr(), ref fileVersion);

        public static int FPDF_GetPageSizeByIndexF(FpdfDocumentT document, int page_index, FS_SIZEF_ size) =>
            __Internal.FPDF_GetPageSizeByIndexF(document.Ptr(), page_index, size);

        public static FpdfPageT FPDF_LoadPage(FpdfDocumentT document, int page_index) =>
            NativeHandle.__CreateInstance<FpdfPageT>(__Internal.FPDF_LoadPage(document.Ptr(), page_index));

        public static float FPDF_GetPageWidthF(FpdfPageT page) => __Internal.FPDF_GetPageWidthF(page.Ptr());

        public static float FPDF_GetPageHeightF(FpdfPageT page) => __Internal.FPDF_GetPageHeightF(page.Ptr());

        public static void FPDF_ClosePage(FpdfPageT page) => __Internal.FPDF_ClosePage(page.Ptr());

        public static FpdfBitmapT FPDFBitmapCreate(int width, int height, int alpha) =>
            NativeHandle.__CreateInstance<FpdfBitmapT>(__Internal.FPDFBitmapCreate(width, height, alpha));

        public static FpdfBitmapT FPDFBitmapCreateEx(int width, int height, int format, IntPtr first_scan, int stride) =>
            NativeHandle.__CreateInstance<FpdfBitmapT>(__Internal.FPDFBitmapCreateEx(width, height, format, first_scan, stride));

        public static int FPDFBitmapGetFormat(FpdfBitmapT bitmap) => __Internal.FPDFBitmapGetFormat(bitmap.Ptr());

        public static int FPDFBitmapFillRect(FpdfBitmapT bitmap, int left, int top, int width, int height, uint color) =>
            __Internal.FPDFBitmapFillRect(bitmap.Ptr(), left, top, width, height, color);

        public static IntPtr FPDFBitmapGetBuffer(FpdfBitmapT bitmap) => __Internal.FPDFBitmapGetBuffer(bitmap.Ptr());

        public static int FPDFBitmapGetWidth(FpdfBitmapT bitmap) => __Internal.FPDFBitmapGetWidth(bitmap.Ptr());

        public static int FPDFBitmapGetHeight(FpdfBitmapT bitmap) => __Internal.FPDFBitmapGetHeight(bitmap.Ptr());

        public static int FPDFBitmapGetStride(FpdfBitmapT bitmap) => __Internal.FPDFBitmapGetStride(bitmap.Ptr());

        public static void FPDFBitmapDestroy(FpdfBitmapT bitmap) => __Internal.FPDFBitmapDestroy(bitmap.Ptr());

        public static int FPDF_DeviceToPage(FpdfPageT page, int start_x, int start_y, int size_x, int size_y, int rotate, int device_x, int device_y, ref double page_x, ref double page_y) =>
            __Internal.FPDF_DeviceToPage(page.Ptr(), start_x, start_y, size_x, size_y, rotate, device_x, device_y, ref page_x, ref page_y);

        public static int FPDF_PageToDevice(FpdfPageT page, int start_x, int start_y, int size_x, int size_y, int rotate, double page_x, double page_y, ref int device_x, ref int device_y) =>
            __Internal.FPDF_PageToDevice(page.Ptr(), start_x, start_y, size_x, size_y, rotate, page_x, page_y, ref device_x, ref device_y);

        public static void FPDF_RenderPageBitmap(FpdfBitmapT bitmap, FpdfPageT page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags) =>
            __Internal.FPDF_RenderPageBitmap(bitmap.Ptr(), page.Ptr(), start_x, start_y, size_x, size_y, rotate, flags);

        public static void FPDF_RenderPageBitmapWithMatrix(FpdfBitmapT bitmap, FpdfPageT page, FS_MATRIX_ matrix, FS_RECTF_ clipping, int flags) =>
            __Internal.FPDF_RenderPageBitmapWithMatrix(bitmap.Ptr(), page.Ptr(), matrix, clipping, flags);

        public static uint FPDF_CountNamedDests(FpdfDocumentT document) => (uint)__Internal.FPDF_CountNamedDests(document.Ptr());

        public static FpdfDestT FPDF_GetNamedDestByName(FpdfDocumentT document, string name) =>
            NativeHandle.__CreateInstance<FpdfDestT>(__Internal.FPDF_GetNamedDestByName(document.Ptr(), name));

        /// <summary>
        /// buflen is a C long in and out: the buffer size in bytes, then the bytes written.
        /// </summary>
        public static FpdfDestT FPDF_GetNamedDest(FpdfDocumentT document, int index, IntPtr buffer, ref int buflen) {
            long length = buflen;
            var dest = __Internal.FPDF_GetNamedDest(document.Ptr(), index, buffer, ref length);
            buflen = (int)length;
            return NativeHandle.__CreateInstance<FpdfDestT>(dest);
        }

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern ulong FPDF_GetLastError();

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr FPDF_LoadCustomDocument(IntPtr pFileAccess, [MarshalAs(UnmanagedType.LPUTF8Str)] string password);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_GetPageCount(IntPtr document);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern void FPDF_CloseDocument(IntPtr document);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_GetFileVersion(IntPtr doc, ref int fileVersion);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_GetPageSizeByIndexF(IntPtr document, int page_index, [Out] FS_SIZEF_ size);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr FPDF_LoadPage(IntPtr document, int page_index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern float FPDF_GetPageWidthF(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern float FPDF_GetPageHeightF(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern void FPDF_ClosePage(IntPtr page);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_Create")]
            internal static extern IntPtr FPDFBitmapCreate(int width, int height, int alpha);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_CreateEx")]
            internal static extern IntPtr FPDFBitmapCreateEx(int width, int height, int format, IntPtr first_scan, int stride);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_GetFormat")]
            internal static extern int FPDFBitmapGetFormat(IntPtr bitmap);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_FillRect")]
            internal static extern int FPDFBitmapFillRect(IntPtr bitmap, int left, int top, int width, int height, ulong color);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_GetBuffer")]
            internal static extern IntPtr FPDFBitmapGetBuffer(IntPtr bitmap);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_GetWidth")]
            internal static extern int FPDFBitmapGetWidth(IntPtr bitmap);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_GetHeight")]
            internal static extern int FPDFBitmapGetHeight(IntPtr bitmap);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_GetStride")]
            internal static extern int FPDFBitmapGetStride(IntPtr bitmap);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFBitmap_Destroy")]
            internal static extern void FPDFBitmapDestroy(IntPtr bitmap);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_DeviceToPage(IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int device_x, int device_y, ref double page_x, ref double page_y);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern int FPDF_PageToDevice(IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, double page_x, double page_y, ref int device_x, ref int device_y);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern void FPDF_RenderPageBitmapWithMatrix(IntPtr bitmap, IntPtr page, [In] FS_MATRIX_ matrix, [In] FS_RECTF_ clipping, int flags);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern ulong FPDF_CountNamedDests(IntPtr document);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr FPDF_GetNamedDestByName(IntPtr document, [MarshalAs(UnmanagedType.LPUTF8Str)] string name);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl)]
            internal static extern IntPtr FPDF_GetNamedDest(IntPtr document, int index, IntPtr buffer, ref long buflen);
        }
    }
}
