// Replaces the PDFiumCore binding, which NuGet does not serve here: the callbacks of the file
// access, file write and pause structs.
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace PDFiumCore.Delegates {
    /// <summary>
    /// m_GetBlock of FPDF_FILEACCESS: param, position, buffer, size; 1 on success.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe delegate int Func_int___IntPtr_uint_bytePtr_uint(IntPtr param, uint position, byte* pBuf, uint size);

    /// <summary>
    /// WriteBlock of FPDF_FILEWRITE: pThis, data, size; 1 on success.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal delegate int Func_int___IntPtr___IntPtr_uint(IntPtr pThis, IntPtr pData, uint size);

    /// <summary>
    /// NeedToPauseNow of IFSDK_PAUSE: pThis; non-zero asks the renderer to pause.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal delegate int Func_int___IntPtr(IntPtr pThis);
}
