/*
 * Declares native entry points for a contact store, all reached through a helper library. The
 * store is opened against a window handle and closed again. Contacts are counted, listed by index
 * or fetched by numeric ID, and each one is held as an opaque IntPtr handle. That handle is passed
 * to the calls that read, write, save, show, edit, delete and release the contact. Values travel
 * as strings keyed by a name or by an integer property code, or as raw byte streams.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Imps.Client.Mobile.Api.Poom
{
    public class PoomApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiGetDllPlatform")]
        public static extern int GetDllPlatform();

        [DllImport("FetionTool.dll", EntryPoint = "apiOpenPoom")]
        public static extern bool OpenPoom(IntPtr hWnd);

        [DllImport("FetionTool.dll", EntryPoint = "apiClosePoom")]
        public static extern void ClosePoom();

        [DllImport("FetionTool.dll", EntryPoint = "apiGetContactsCount")]
        public static extern int GetContactsCount();

        [DllImport("FetionTool.dll", EntryPoint = "apiGetContact")]
        public static extern IntPtr GetContact(int nIndex);

        [DllImport("FetionTool.dll", EntryPoint = "apiAddContact")]
        public static extern IntPtr AddContact();

        /// <summary>
        /// Gives the numeric ID for a handle; that ID is the key that GetContact_ByID and
        /// ContactGetImportantValues_ById take.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiGetContactID")]
        public static extern int GetContactID(IntPtr handle);
        [DllImport("FetionTool.dll", EntryPoint = "apiGetContact_ByID")]
        public static extern IntPtr GetContact_ByID(int oid);

        /// <summary>
        /// The native side writes into strValueBuf, and the marshaller sizes the native buffer from
        /// the builder's capacity, so create the StringBuilder with a capacity of at least bufLens.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiContactGetValue")]
        public static extern bool ContactGetValue(IntPtr handle, string strName, StringBuilder strValueBuf, int bufLens);

        [DllImport("FetionTool.dll", EntryPoint = "apiContactSetValue")]
        public static extern bool ContactSetValue(IntPtr handle, string strName, string strValue);

        /// <summary>
        /// Follows the same buffer rule as ContactGetValue, but the property is chosen by the
        /// integer pimpr instead of a name string.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiContactGetValueEx")]
        public static extern bool ContactGetValueEx(IntPtr handle, int pimpr, StringBuilder strValueBuf, int bufLens);

        [DllImport("FetionTool.dll", EntryPoint = "apiContactSetValueEx")]
        public static extern bool ContactSetValueEx(IntPtr handle, int pimpr, string strValue);

        [DllImport("FetionTool.dll", EntryPoint = "apiSaveContact")]
        public static extern bool SaveContact(IntPtr handle);

        [DllImport("FetionTool.dll", EntryPoint = "apiReleaseContact")]
        public static extern bool ReleaseContact(IntPtr handle);

        [DllImport("FetionTool.dll", EntryPoint = "apiDeleteContact")]
        public static extern bool DeleteContact(IntPtr handle);

        [DllImport("FetionTool.dll", EntryPoint = "apiDisplayContact")]
        public static extern bool DisplayContact(IntPtr handle);

        [DllImport("FetionTool.dll", EntryPoint = "apiEditContact")]
        public static extern bool EditContact(IntPtr handle);

        [DllImport("FetionTool.dll", EntryPoint = "apiContactSetStream")]
        public static extern Boolean ContactSetStream(IntPtr handle, string strName, byte[] buf, int bufLen);

        /// <summary>
        /// A byte[] is blittable and is passed pinned, so native writes land directly in the
        /// caller's array. bufLen is passed by reference so that the native side can also send a
        /// length back.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiContactGetStream")]
        public static extern Boolean ContactGetStream(IntPtr handle, string strName, byte[] buf, ref int bufLen);

        [DllImport("FetionTool.dll", EntryPoint = "apiFindContactPhoneNumber")]
        public static extern int FindContactPhoneNumber(string strPhoneNumber);

        [DllImport("FetionTool.dll", EntryPoint = "apiFindContactMobilePhoneNumber")]
        public static extern int FindContactMobilePhoneNumber(string strPhoneNumber);

        [DllImport("FetionTool.dll", EntryPoint = "apiGetContactID_ByIndex")]
        public static extern int GetContactID_ByIndex(int index);

        /// <summary>
        /// pID comes back by reference together with the three string buffers. The _ById variant
        /// below drops it because there the caller already supplies the ID.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiContactGetImportantValues_ByIndex")]
        public static extern bool ContactGetImportantValues_ByIndex(int index, ref int pID, StringBuilder strFirstNameBuf, StringBuilder strLastNameBuf, StringBuilder strPhoneNumberBuf);

        [DllImport("FetionTool.dll", EntryPoint = "apiContactGetImportantValues_ByHandle")]
        public static extern bool ContactGetImportantValues_ByHandle(IntPtr handle, ref int pID, StringBuilder strFirstNameBuf, StringBuilder strLastNameBuf, StringBuilder strPhoneNumberBuf);

        [DllImport("FetionTool.dll", EntryPoint = "apiContactGetImportantValues_ById")]
        public static extern bool ContactGetImportantValues_ById(int id, StringBuilder strFirstNameBuf, StringBuilder strLastNameBuf, StringBuilder strPhoneNumberBuf);

    }
}
