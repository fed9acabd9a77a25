using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Win32Struct
{
    public class Win32Const
    {
        public const int WM_COPYDATA = 0x004A;
    }

    /// <summary>
    /// The data of a WM_COPYDATA message, read from the COPYDATASTRUCT that its lParam points to.
    /// </summary>
    public class COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;

        public COPYDATASTRUCT(IntPtr lParam)
        {
            dwData = Marshal.ReadIntPtr(lParam);
            cbData = Marshal.ReadInt32(lParam, IntPtr.Size);
            lpData = Marshal.ReadIntPtr(lParam, 2 * IntPtr.Size);
        }

        /// <summary>
        /// The text carried: cbData bytes of UTF-16.
        /// </summary>
        public override string ToString()
        {
            return Marshal.PtrToStringUni(lpData, cbData / 2);
        }
    }

    /// <summary>
    /// A class, so that SHRecognizeGesture gets it as the pointer that aygshell expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SHRGINFO
    {
        public int cbSize;
        public IntPtr hwndClient;
        public int ptDownX;
        public int ptDownY;
        public int dwFlags;
    }
}
