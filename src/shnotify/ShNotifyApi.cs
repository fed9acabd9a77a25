/*
 * Declares helper-library calls for a notification. It is set up against a window handle with
 * InitNotify, filled for one sender by SetSingleNotify or with a count by SetMultiNotify, reset,
 * read back for its key, cleared, and torn down with DestroyNotify.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.shnotify
{
    public class ShNotifyApi
    {

        [DllImport("FetionTool.dll", EntryPoint = "apiInitNotify")]
        public static extern Boolean InitNotify(IntPtr hFetionWnd);

        [DllImport("FetionTool.dll", EntryPoint = "apiDestroyNotify")]
        public static extern Boolean DestroyNotify();

        [DllImport("FetionTool.dll", EntryPoint = "apiSetSingleNotify")]
        public static extern Boolean SetSingleNotify(
            string strPhoneNumber,
            string strNickName,
            string strSMS,
            string strKeyID,
            string strPhotoPath
            );

        [DllImport("FetionTool.dll", EntryPoint = "apiSetMultiNotify")]
        public static extern Boolean SetMultiNotify(Int32 nCount);

        [DllImport("FetionTool.dll", EntryPoint = "apiSetDefaultNotify")]
        public static extern Boolean SetDefaultNotify();

        /// <summary>
        /// sb needs a capacity of at least buflen, because the native buffer is sized from it.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiGetNotifyKey")]
        public static extern Boolean GetNotifyKey(StringBuilder sb, int buflen);

        [DllImport("FetionTool.dll", EntryPoint = "apiClearNotify")]
        public static extern Boolean ClearNotify();
    }
}
