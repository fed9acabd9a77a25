/*
 * Works out screen density, VGA resolution, Pocket PC versus other platform, emulator and Chinese
 * user locale once, in static field initializers, and offers pixel scaling that doubles sizes on
 * VGA screens. Initializers run in textual order, so SystemDPI must stay above IsVGA, and IsVGA
 * above DefaultFontHeight and Default_TextBoxHeight, which read it directly or through ScaleY.
 */
using System;
using System.Text;
using Imps.Client.Mobile.Api;
using System.Drawing;
using System.Windows.Forms;


namespace velralix
{
    public class helper
    {
        #region dpi
        public static readonly Size SystemDPI = _GetDpi();
        public static readonly bool IsVGA = _IsVGA();

        public static readonly bool IsPPC = _IsPocketPC();
        public static readonly bool IsSP = !IsPPC;

        /// <summary>
        /// Only an exact user LCID of 2052 counts; any other locale gives false.
        /// </summary>
        public static readonly bool IsCHS = Win32Api.GetUserDefaultLCID() == 2052;

        public const int Emotion_Count = 52;

        public static readonly bool IsEmulator = _IsEmulator();
        #endregion

        #region compact framework
        public static bool IsCF1 = false;
        public static bool IsCF2 = false;
        public static int CFVersion;
        #endregion

        #region UI_IN_APP

        public static readonly int DefaultFontHeight = IsVGA ? 28 : 14;

        /// <summary>
        /// Example: on VGA this is 28 + 14 = 42, otherwise 14 + 7 = 21.
        /// </summary>
        public static readonly int Default_TextBoxHeight = DefaultFontHeight + ScaleY(7);
        #endregion

        #region Static Function
        public static void Initialize()
        {
        }

        private static bool _IsPocketPC()
        {
            byte[] b = new byte[128];
            // The call fills b with a null-terminated UTF-16 string; the text is cut at the first
            // null and lowercased before comparing, whereas _IsEmulator compares case-sensitively.
            Win32Api.SystemParametersInfo(0x101, b.Length, b, 0);
            string strPlatform = Encoding.Unicode.GetString(b, 0, b.Length);
            strPlatform = strPlatform.Substring(0, strPlatform.IndexOf("\0")).ToLower();
            return strPlatform == "pocketpc";
        }

        private static bool _IsEmulator()
        {
            byte[] b = new byte[128];
            Win32Api.SystemParametersInfo(0x102, b.Length, b, 0);
            string strPlatform = Encoding.Unicode.GetString(b, 0, b.Length);
            strPlatform = strPlatform.Substring(0, strPlatform.IndexOf("\0"));
            return strPlatform == "Microsoft DeviceEmulator";
        }

        private static Size _GetDpi()
        {
            Size _dpi = new Size();
            // The screen DC is released before returning, once both axes have been read.
            IntPtr hDC = GdiApi.GetDC(IntPtr.Zero);
            _dpi.Width = GdiApi.GetDeviceCaps(hDC, GdiApi.LOGPIXELSX);
            _dpi.Height = GdiApi.GetDeviceCaps(hDC, GdiApi.LOGPIXELSY);
            GdiApi.ReleaseDC(IntPtr.Zero, hDC);
            return _dpi;
        }

        public static int Scale(int n)
        {
            return IsVGA ? n * 2 : n;
        }
        public static int ScaleX(int n)
        {
            return IsVGA ? n * 2 : n;
        }
        public static int ScaleY(int n)
        {
            return IsVGA ? n * 2 : n;
        }
        private static bool _IsVGA()
        {
            // VGA unless both axes are below 192 dpi: 96x96 gives false, 192x96 gives true.
            return !(SystemDPI.Width < 192 && SystemDPI.Height < 192);
        }
        #endregion
    }
}
