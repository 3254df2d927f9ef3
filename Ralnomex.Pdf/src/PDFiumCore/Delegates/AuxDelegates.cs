/*
 * Declares delegate types for native callback signatures, so that managed methods can be
 * marshalled to and from unmanaged function pointers. Each delegate uses the Cdecl calling
 * convention and suppresses the unmanaged code security check. Each one takes a leading IntPtr
 * pThis. The type name spells out the signature: Action or Func comes first, then the return type
 * for Func, then each parameter type, with Ptr marking a raw pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace PDFiumCore.Delegates {
    /// <summary>
    /// The unsafe delegates take raw pointers, such as float* with a separate count, which
    /// marshalling passes through unchanged.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr_int_int_floatPtr_int(IntPtr pThis, int nPageIndex, int zoomMode, float* fPosArray, int sizeofArray);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr_ushortPtr_uint_int(IntPtr pThis, ushort* value, uint valueLen, int is_focus);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr___IntPtr_int_ushortPtr(IntPtr pThis, IntPtr formData, int length, ushort* URL);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr___IntPtr_doublePtr_doublePtr_doublePtr_doublePtr(IntPtr pThis, IntPtr page, double* left, double* top, double* right, double* bottom);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr___IntPtr_ushortPtr(IntPtr pThis, IntPtr document, ushort* wsURL);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr___IntPtr_ushortPtr_ushortPtr_ushortPtr_ushortPtr_ushortPtr(IntPtr pThis, IntPtr fileHandler, ushort* pTo, ushort* pSubject, ushort* pCC, ushort* pBcc, ushort* pMsg);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate void Action___IntPtr___IntPtr_int_int_ushortPtr_ushortPtr_ushortPtr_ushortPtr_ushortPtr(IntPtr pThis, IntPtr mailData, int length, int bUI, ushort* To, ushort* Subject, ushort* CC, ushort* BCC, ushort* Msg);

    /// <summary>
    /// In a Func name the first type is the return type: here it returns IntPtr and takes (IntPtr
    /// pThis, IntPtr document).
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal delegate IntPtr Func___IntPtr___IntPtr___IntPtr(IntPtr pThis, IntPtr document);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal delegate IntPtr Func___IntPtr___IntPtr___IntPtr_int(IntPtr pThis, IntPtr document, int nPageIndex);

    /// <summary>
    /// Returns the nested FPDF_SYSTEMTIME.__Internal struct by value rather than through a pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal delegate FPDF_SYSTEMTIME.__Internal Func_PDFiumCore__FPDF_SYSTEMTIME___Internal___IntPtr(IntPtr pThis);
}
