// Replaces the PDFiumCore binding, which NuGet does not serve here: the calls of
// public/fpdf_attachment.h.
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    internal static class fpdf_attachment {
        public static int FPDFDocGetAttachmentCount(FpdfDocumentT document) => __Internal.FPDFDocGetAttachmentCount(document.Ptr());

        public static FpdfAttachmentT FPDFDocAddAttachment(FpdfDocumentT document, ref ushort name) =>
            NativeHandle.__CreateInstance<FpdfAttachmentT>(__Internal.FPDFDocAddAttachment(document.Ptr(), ref name));

        public static FpdfAttachmentT FPDFDocGetAttachment(FpdfDocumentT document, int index) =>
            NativeHandle.__CreateInstance<FpdfAttachmentT>(__Internal.FPDFDocGetAttachment(document.Ptr(), index));

        public static int FPDFDocDeleteAttachment(FpdfDocumentT document, int index) => __Internal.FPDFDocDeleteAttachment(document.Ptr(), index);

        public static uint FPDFAttachmentGetName(FpdfAttachmentT attachment, ref ushort buffer, uint buflen) =>
            (uint)__Internal.FPDFAttachmentGetName(attachment.Ptr(), ref buffer, buflen);

        public static int FPDFAttachmentHasKey(FpdfAttachmentT attachment, string key) => __Internal.FPDFAttachmentHasKey(attachment.Ptr(), key);

        public static int FPDFAttachmentGetValueType(FpdfAttachmentT attachment, string key) => __Internal.FPDFAttachmentGetValueType(attachment.Ptr(), key);

        public static int FPDFAttachmentSetStringValue(FpdfAttachmentT attachment, string key, ref ushort value) =>
            __Internal.FPDFAttachmentSetStringValue(attachment.Ptr(), key, ref value);

        public static uint FPDFAttachmentGetStringValue(FpdfAttachmentT attachment, string key, ref ushort buffer, uint buflen) =>
            (uint)__Internal.FPDFAttachmentGetStringValue(attachment.Ptr(), key, ref buffer, buflen);

        public static int FPDFAttachmentSetFile(FpdfAttachmentT attachment, FpdfDocumentT document, IntPtr contents, uint len) =>
            __Internal.FPDFAttachmentSetFile(attachment.Ptr(), document.Ptr(), contents, len);

        /// <summary>
        /// out_buflen is a C unsigned long: the file's size in bytes.
        /// </summary>
        public static int FPDFAttachmentGetFile(FpdfAttachmentT attachment, IntPtr buffer, uint buflen, ref uint out_buflen) {
            ulong length = out_buflen;
            var result = __Internal.FPDFAttachmentGetFile(attachment.Ptr(), buffer, buflen, ref length);
            out_buflen = (uint)length;
            return result;
        }

        internal static class __Internal {
            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFDoc_GetAttachmentCount")]
            internal static extern int FPDFDocGetAttachmentCount(IntPtr document);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFDoc_AddAttachment")]
            internal static extern IntPtr FPDFDocAddAttachment(IntPtr document, ref ushort name);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFDoc_GetAttachment")]
            internal static extern IntPtr FPDFDocGetAttachment(IntPtr document, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFDoc_DeleteAttachment")]
            internal static extern int FPDFDocDeleteAttachment(IntPtr document, int index);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_GetName")]
            internal static extern ulong FPDFAttachmentGetName(IntPtr attachment, ref ushort buffer, ulong buflen);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_HasKey")]
            internal static extern int FPDFAttachmentHasKey(IntPtr attachment, [MarshalAs(UnmanagedType.LPUTF8Str)] string key);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_GetValueType")]
            internal static extern int FPDFAttachmentGetValueType(IntPtr attachment, [MarshalAs(UnmanagedType.LPUTF8Str)] string key);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_SetStringValue")]
            internal static extern int FPDFAttachmentSetStringValue(IntPtr attachment, [MarshalAs(UnmanagedType.LPUTF8Str)] string key, ref ushort value);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_GetStringValue")]
            internal static extern ulong FPDFAttachmentGetStringValue(IntPtr attachment, [MarshalAs(UnmanagedType.LPUTF8Str)] string key, ref ushort buffer, ulong buflen);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_SetFile")]
            internal static extern int FPDFAttachmentSetFile(IntPtr attachment, IntPtr document, IntPtr contents, ulong len);

            [DllImport("pdfium", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FPDFAttachment_GetFile")]
            internal static extern int FPDFAttachmentGetFile(IntPtr attachment, IntPtr buffer, ulong buflen, ref ulong out_buflen);
        }
    }
}
