/*
 * Reads and deletes entries of the device call log through handle-based native calls in
 * FetionTool.dll. PhoneManager is the entry point. Each of its methods creates a CPhoneLog, opens
 * a handle, does its work and closes it, so no handle is kept between calls. CPhoneLog owns the
 * handle: its delete methods check that it is open, while GetCount and GetLogEntry only assert it.
 * CallLogEntry.Load fills one entry from a single native call by index, turning FILETIME values
 * into DateTime and ints into enums.
 */
using System;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.PhoneLog
{
    public class PhoneHistoryData
    {
    }
    public class CallLogEntry
    {
        /// <summary>
        /// The numeric order of the members matters, because Load casts the native int straight to
        /// this enum: 0 is missed, 1 incoming, 2 outgoing.
        /// </summary>
        public enum enumIOM
        {
            IOM_MISSED,
            IOM_INCOMING,
            IOM_OUTGOING,
        };
        public enum enumCallerIdType
        {
            CALLERIDTYPE_UNAVAILABLE,
            CALLERIDTYPE_BLOCKED,
            CALLERIDTYPE_AVAILABLE,
        };

        /// <summary>
        /// Filled directly by the native call through an out parameter, so it also changes when
        /// Load returns false.
        /// </summary>
        public int ID;
        public DateTime StartTime;
        public DateTime EndTime;
        public enumIOM iom;
        public bool Outgoing;
        public bool Connected;
        public bool Ended;		// It is ok to check one of connected, {roam,boardcast} does not make sense
        public bool Roam;
        public enumCallerIdType cidt;
        public string Number;
        public string Name;
        public string NameType;
        public string Note;

        /// <summary>
        /// Returns false and leaves all fields except ID unchanged when the native read fails; on
        /// success every field is overwritten.
        /// </summary>
        public bool Load(IntPtr handle, int index)
        {
            bool fOutgoing;
            bool fConnected;
            bool fEnded;
            bool fRoam;
            long ftStartTime;
            long ftEndTime;
            int nIOM;
            int cidt;
            // Each capacity is passed as that buffer's length, so longer native strings are
            // limited to 128, 128, 64 and 512 characters.
            StringBuilder szNumber = new StringBuilder(128);
            StringBuilder szName = new StringBuilder(128);
            StringBuilder szNameType = new StringBuilder(64);
            StringBuilder szNote = new StringBuilder(512);

            if (PhoneLogApi.GetPhoneLog(handle, index,
                out ID, out ftStartTime, out ftEndTime, out nIOM, out fOutgoing, out fConnected,
                out fEnded, out fRoam, out cidt,
                szNumber, szNumber.Capacity,
                szName, szName.Capacity,
                szNameType, szNameType.Capacity,
                szNote, szNote.Capacity))
            {
                // FromFileTime reads the value as a Windows FILETIME (100-nanosecond ticks since
                // 1601 UTC) and converts it to local time.
                StartTime = DateTime.FromFileTime(ftStartTime);
                EndTime = DateTime.FromFileTime(ftEndTime);
                iom = (enumIOM)nIOM;
                Outgoing = fOutgoing;
                Connected = fConnected;
                Ended = fEnded;
                Roam = fRoam;
                // this is needed because the local int cidt has the same name as the field.
                this.cidt = (enumCallerIdType)cidt;
                Number = szNumber.ToString();
                Name = szName.ToString();
                NameType = szNameType.ToString();
                Note = szNote.ToString();
                return true;
            }
            else
                return false;
        }
    }
    public class CPhoneLog
    {
        /// <summary>
        /// IntPtr.Zero means closed; IsOpened, Close and the finalizer all rely on that.
        /// </summary>
        public IntPtr m_handle;

        public CPhoneLog()
        {
        }
        /// <summary>
        /// The finalizer closes a handle the owner forgot to close, which is possible because Close
        /// sets the handle back to zero.
        /// </summary>
        ~CPhoneLog()
        {
            if (m_handle != IntPtr.Zero)
                Close();
        }
        /// <summary>
        /// Stores whatever the native open returns, so a failed open leaves the object closed.
        /// </summary>
        public bool Open()
        {
            m_handle = PhoneLogApi.OpenPhoneLog();
            return (m_handle != IntPtr.Zero);
        }
        //通过id删除通话记录
        public bool DeletePhoneLogById(int id)
        {
            if (IsOpened())
                return PhoneLogApi.DeletePhoneLog_ByID(m_handle, id);
            else
                return false;
        }
        //删除所有通话记录
        public bool DeleteAllPhoneLog()
        {
            if (IsOpened())
                return PhoneLogApi.DeleteAllPhoneLog(m_handle);
            else
                return false;
        }
        public bool IsOpened()
        {
            return (m_handle != IntPtr.Zero);
        }
        /// <summary>
        /// Resetting the handle after closing makes a second Close, and the finalizer, do nothing.
        /// </summary>
        public void Close()
        {
            if (IsOpened())
            {
                PhoneLogApi.ClosePhoneLog(m_handle);
                m_handle = IntPtr.Zero;
            }
        }
        public int GetCount()
        {
            Debug.Assert(IsOpened());
            // Only asserted in debug builds; in release builds a zero handle goes to the native
            // call.
            return PhoneLogApi.GetPhoneLogCount(m_handle);
        }
        public CallLogEntry GetLogEntry(int index)
        {
            Debug.Assert(IsOpened());
            CallLogEntry obj = new CallLogEntry();
            // A failed read gives null, which GetPhoneLogColl leaves out of its list.
            return obj.Load(m_handle, index) ? obj : null;
        }
    }
    /// <summary>
    /// Holds the raw bindings; the by-index delete has no wrapper in CPhoneLog, which deletes by ID
    /// only.
    /// </summary>
    public class PhoneLogApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiOpenPhoneLog")]
        public static extern IntPtr OpenPhoneLog();
        [DllImport("FetionTool.dll", EntryPoint = "apiClosePhoneLog")]
        public static extern void ClosePhoneLog(IntPtr handle);
        [DllImport("FetionTool.dll", EntryPoint = "apiGetPhoneLogCount")]
        public static extern int GetPhoneLogCount(IntPtr handle);
        /// <summary>
        /// Each StringBuilder is followed by its length, and all scalar fields come back through
        /// out parameters.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiGetPhoneLog")]
        public static extern bool GetPhoneLog(IntPtr handle, int nIndex,
            out int nID, out long ftStartTime, out long ftEndTime, out int iom, out bool fOutgoing, out bool fConnected,
            out bool fEnded, out bool fRoam, out int cidt, StringBuilder szNumber, int numberBufLen, StringBuilder szName, int nameBufLen,
            StringBuilder szNameType, int nametypeBufLen, StringBuilder szNote, int noteBufLen);
        [DllImport("FetionTool.dll", EntryPoint = "apiDeletePhoneLog_ByIndex")]
        public static extern bool DeletePhoneLog_ByIndex(IntPtr handle, int nIndex);
        [DllImport("FetionTool.dll", EntryPoint = "apiDeletePhoneLog_ByID")]
        public static extern bool DeletePhoneLog_ByID(IntPtr handle, int nID);
        [DllImport("FetionTool.dll", EntryPoint = "apiDeleteAllPhoneLog")]
        public static extern bool DeleteAllPhoneLog(IntPtr handle);
    }

    public class PhoneManager
    {
        /// <summary>
        /// Created on first use by GetPhoneManagerInstance; the public constructor still allows
        /// separate instances.
        /// </summary>
        static PhoneManager _phoneManager = null;

        public PhoneManager()
        {
        }
        public static PhoneManager GetPhoneManagerInstance()
        {
            if (_phoneManager == null)
                _phoneManager = new PhoneManager();
            return _phoneManager;
        }
        //获取电话记录列表
        public ArrayList GetPhoneLogColl()
        {
            // A non-empty log returns a list that skips entries whose read failed, so it can hold
            // fewer items than the count.
            ArrayList arry = new ArrayList();

            CPhoneLog phoneLog = new CPhoneLog();

            if (phoneLog.Open())
            {
                // An empty log returns null, not an empty list, and is closed first.
                int cnt = phoneLog.GetCount();
                if (cnt == 0)
                {
                    phoneLog.Close();
                    return null;
                }
                // Reads indices 0 to cnt-1 in the order the native log gives them.
                for (int i = 0; i < cnt; i++)
                {
                    CallLogEntry log = phoneLog.GetLogEntry(i);
                    if (log != null)
                        arry.Add(log);
                }
                phoneLog.Close();
                return arry;
            }
            else
                return null;
        }
        //删除所有通话记录
        public bool DeleteAllPhoneLog()
        {
            // Returns false both when the log cannot be opened and when the delete fails.
            CPhoneLog phoneLog = new CPhoneLog();
            bool bRet = false;
            if (phoneLog.Open())
            {
                bRet = phoneLog.DeleteAllPhoneLog();
                phoneLog.Close();
            }
            return bRet;
        }
        //通过id删除电话
        public bool DeletePhoneLogById(int id)
        {
            // Same open, act, close pattern as DeleteAllPhoneLog, with the ID handed to the native
            // delete.
            CPhoneLog phoneLog = new CPhoneLog();
            bool bRet = false;
            if (phoneLog.Open())
            {
                bRet = phoneLog.DeletePhoneLogById(id);
                phoneLog.Close();
            }
            return bRet;
        }
    }
}
