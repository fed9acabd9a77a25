/*
 * Declares P/Invoke bindings into FetionTool.dll for reading, creating and changing SMS messages.
 * The calls are handle-based: OpenFetionMAPI takes a window handle and CloseFetionMAPI ends the
 * session. In between, a per-message handle comes from GetSMSHandle by index or from
 * GetSMSHandle_ByID, is used for queries, deletion or the read flag, and is handed back with
 * ReleaseSMSHandle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Mapi
{
    public class MapiApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiOpenFetionMAPI")]
        public static extern bool OpenFetionMAPI(IntPtr hWnd);
        [DllImport("FetionTool.dll", EntryPoint = "apiCloseFetionMAPI")]
        public static extern void CloseFetionMAPI();
        [DllImport("FetionTool.dll", EntryPoint = "apiGetInboxCount")]
        public static extern int GetInboxCount();
        [DllImport("FetionTool.dll", EntryPoint = "apiGetSMSHandle")]
        public static extern IntPtr GetSMSHandle(int index);
        /// <summary>
        /// Each StringBuilder is allocated by the caller, and its length goes in the int right
        /// after it so the native side knows how much it may write; flags comes back by reference.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiGetSMSInfo")]
        public static extern bool GetSMSInfo(IntPtr handle, StringBuilder strPhoneNumber, int phoneNumberLen, StringBuilder strSubject, int subjectLen, StringBuilder deliveryTime, int deliveryTimeLen, StringBuilder senderName, int senderNameLen, ref int flags);
        /// <summary>
        /// The caller supplies the byte buffer and passes its length by reference, so the native
        /// side can report how many bytes it used.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiGetSMSID")]
        public static extern bool GetSMSID(IntPtr handle, byte[] buf, ref int buflen);
        [DllImport("FetionTool.dll", EntryPoint = "apiReleaseSMSHandle")]
        public static extern bool ReleaseSMSHandle(IntPtr handle);
        /// <summary>
        /// Takes an ID in the same byte-array-plus-length form that GetSMSID fills, which lets a
        /// message be found again without its index.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiGetSMSHandle_ByID")]
        public static extern IntPtr GetSMSHandle_ByID(byte[] buf, int buflen);
        [DllImport("FetionTool.dll", EntryPoint = "apiDeleteSMS")]
        public static extern bool DeleteSMS(IntPtr handle);
        [DllImport("FetionTool.dll", EntryPoint = "apiSetSMSReadFlag")]
        public static extern bool SetSMSReadFlag(IntPtr handle, bool read);
        [DllImport("FetionTool.dll", EntryPoint = "apiDeleteAllSMS")]
        public static extern bool DeleteAllSMS();
        [DllImport("FetionTool.dll", EntryPoint = "apiCreateSMS")]
        public static extern bool CreateSMS(string strPhoneNumber, string strSubject, string strSenderName, int flags);
    }
}
