// Replaces the PDFiumCore binding, which NuGet does not serve here: the structs through which the
// engine calls back (file access, file write, pause).
using System;
using System.Runtime.InteropServices;

namespace PDFiumCore {
    /// <summary>
    /// A struct the engine keeps the address of, so it lives in native memory until disposed. The
    /// callback delegates are held here as long as their pointers are in the struct. Offsets are
    /// those of 64-bit Linux, where C long and pointers are 8 bytes.
    /// </summary>
    internal abstract unsafe class NativeCallbackStruct : IDisposable {
        private readonly Delegate[] _callbacks = new Delegate[3];

        public IntPtr __Instance { get; private set; }

        protected NativeCallbackStruct(int size) {
            __Instance = (IntPtr)NativeMemory.AllocZeroed((nuint)size);
        }

        protected T GetCallback<T>(int offset) where T : Delegate {
            return (T)_callbacks[offset / 8];
        }

        protected void SetCallback(int offset, Delegate callback) {
            _callbacks[offset / 8] = callback;
            Marshal.WriteIntPtr(__Instance, offset, callback == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(callback));
        }

        public void Dispose() {
            if (__Instance == IntPtr.Zero)
                return;
            NativeMemory.Free((void*)__Instance);
            __Instance = IntPtr.Zero;
        }
    }

    /// <summary>
    /// FPDF_FILEACCESS: unsigned long m_FileLen, m_GetBlock, void* m_Param.
    /// </summary>
    internal sealed class FPDF_FILEACCESS : NativeCallbackStruct {
        public FPDF_FILEACCESS() : base(24) { }

        public uint MFileLen {
            get => (uint)Marshal.ReadInt64(__Instance, 0);
            set => Marshal.WriteInt64(__Instance, 0, value);
        }

        public Delegates.Func_int___IntPtr_uint_bytePtr_uint MGetBlock {
            get => GetCallback<Delegates.Func_int___IntPtr_uint_bytePtr_uint>(8);
            set => SetCallback(8, value);
        }
    }

    /// <summary>
    /// FPDF_FILEWRITE: int version, WriteBlock.
    /// </summary>
    internal sealed class FPDF_FILEWRITE_ : NativeCallbackStruct {
        public FPDF_FILEWRITE_() : base(16) { }

        public int Version {
            get => Marshal.ReadInt32(__Instance, 0);
            set => Marshal.WriteInt32(__Instance, 0, value);
        }

        public Delegates.Func_int___IntPtr___IntPtr_uint WriteBlock {
            get => GetCallback<Delegates.Func_int___IntPtr___IntPtr_uint>(8);
            set => SetCallback(8, value);
        }
    }

    /// <summary>
    /// IFSDK_PAUSE: int version, NeedToPauseNow, void* user.
    /// </summary>
    internal sealed class IFSDK_PAUSE : NativeCallbackStruct {
        public IFSDK_PAUSE() : base(24) { }

        public int Version {
            get => Marshal.ReadInt32(__Instance, 0);
            set => Marshal.WriteInt32(__Instance, 0, value);
        }

        public Delegates.Func_int___IntPtr NeedToPauseNow {
            get => GetCallback<Delegates.Func_int___IntPtr>(8);
            set => SetCallback(8, value);
        }
    }
}
