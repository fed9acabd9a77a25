/*
 * Declares GetDC, ReleaseDC and GetDeviceCaps from coredll.dll, with two index constants that are
 * passed as nIndex.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api
{
    /// <summary>
    /// GDI calls of coredll.dll.
    /// </summary>
    public class GdiApi
    {
        public const int LOGPIXELSX = 88;
        public const int LOGPIXELSY = 90;

        [DllImport("coredll.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        /// <summary>
        /// Each DC that GetDC returns is handed back here with the same window handle.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("coredll.dll")]
        public static extern int GetDeviceCaps(IntPtr hDC, int nIndex);
    }
}
