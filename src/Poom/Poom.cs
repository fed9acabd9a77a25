/*
 * Wraps native contact handles from PoomApi and reads contact fields as strings. A CPhoneContact
 * is made by ID, by index or by attaching an existing handle. It owns the handle: Dispose releases
 * it, while Detach drops it without releasing. Property getters pass a PIMPR property ID to
 * GetValue. The PIMPR classes hold those IDs and value type codes, and PIMPR4 and PIMPR5 add or
 * redefine IDs on top of the shared set.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Imps.Client.Mobile.Api.Poom
{
    public class CPhoneContact : IDisposable
    {
        /// <summary>
        /// Zero marks a wrapper with no contact; GetValue then returns "" and Dispose does nothing.
        /// </summary>
        IntPtr m_handle = IntPtr.Zero;

        /// <summary>
        /// Returns null when no contact is found for the ID; the caller must Dispose the result to
        /// release the handle.
        /// </summary>
        public static CPhoneContact GetContactById(int id)
        {
            Debug.Assert(id != 0);
            IntPtr handle = PoomApi.GetContact_ByID(id);
            if (handle != IntPtr.Zero)
                return new CPhoneContact(handle);
            else
                return null;
        }
        public static CPhoneContact GetContactById(string sid)
        {
            // int.Parse throws on text that is not a whole number or overflows int, before any
            // native call is made.
            int id = int.Parse(sid);
            return GetContactById(id);
        }

        public static CPhoneContact GetContactByIndex(int index)
        {
            Debug.Assert(index != 0);
            IntPtr handle = PoomApi.GetContact(index);
            if (handle != IntPtr.Zero)
                return new CPhoneContact(handle);
            else
                return null;
        }

        /// <summary>
        /// The wrapper takes ownership, so the handle is released on Dispose unless Detach is
        /// called first.
        /// </summary>
        public static CPhoneContact Attach(IntPtr handle)
        {
            Debug.Assert(handle != IntPtr.Zero);
            return new CPhoneContact(handle);
        }

        private CPhoneContact(IntPtr handle)
        {
            Debug.Assert(handle != IntPtr.Zero);
            m_handle = handle;
        }

        /// <summary>
        /// Forgets the handle without releasing it, for when something else owns it.
        /// </summary>
        public void Detach()
        {
            m_handle = IntPtr.Zero;
        }

        /// <summary>
        /// Safe to call more than once, because the handle is zeroed after the first release.
        /// </summary>
        public void Dispose()
        {
            if (m_handle != IntPtr.Zero)
            {
                PoomApi.ReleaseContact(m_handle);
                m_handle = IntPtr.Zero;
            }
        }

        public string FullName
        {
            get
            {
                // Joins last name then first name with no separator, e.g. "Smith" and "Ann" give
                // "SmithAnn"; a contact with neither gets a placeholder chosen by
                // velralix.helper.IsCHS.
                string sRet = LastName + FirstName;
                if (sRet.Length == 0)
                    sRet = velralix.helper.IsCHS ? "<未命名>" : "<Unnamed>";
                return sRet;
            }
        }
        public string FirstName
        {
            get { return GetValue(PIMPR.PIMPR_FIRST_NAME); }
        }
        public string LastName
        {
            get { return GetValue(PIMPR.PIMPR_LAST_NAME); }
        }
        // 手机号码
        public string MobileTelephoneNumber
        {
            get { return GetValue(PIMPR.PIMPR_MOBILE_TELEPHONE_NUMBER); }
        }
        // 工作电话
        public string BusinessTelephoneNumber
        {
            get { return GetValue(PIMPR.PIMPR_BUSINESS_TELEPHONE_NUMBER); }
        }
        // 工作电话2
        public string Business2TelephoneNumber
        {
            get { return GetValue(PIMPR.PIMPR_BUSINESS2_TELEPHONE_NUMBER); }
        }
        // 住宅电话
        public string HomeTelephoneNumber
        {
            get { return GetValue(PIMPR.PIMPR_HOME_TELEPHONE_NUMBER); }
        }
        // 住宅电话2
        public string Home2TelephoneNumber
        {
            get { return GetValue(PIMPR.PIMPR_HOME2_TELEPHONE_NUMBER); }
        }
        public string GetValue(int key)
        {
            if (m_handle != IntPtr.Zero)
            {
                // The 1024 capacity is passed as the buffer length, so a longer value is limited
                // to what fits.
                StringBuilder sb = new StringBuilder(1024);
                if (PoomApi.ContactGetValueEx(m_handle, key, sb, sb.Capacity))
                    return sb.ToString();
            }
            // A missing handle, a failed read and an empty field all give "", so callers cannot
            // tell them apart.
            return "";
        }
        // 编辑
        public bool Edit()
        {
            // Passes the handle as is, including zero after Detach or Dispose.
            return PoomApi.EditContact(m_handle);
        }
    }

    /// <summary>
    /// Each property ID keeps its value type in the low 16 bits, matching a CEVT code. For example
    /// 0x0082001F ends in 0x1F = 31 = CEVT_LPWSTR, so the first name is a string.
    /// </summary>
    public class PIMPR
    {
        public const int CEVT_I2 = 2;
        public const int CEVT_UI2 = 18;
        public const int CEVT_I4 = 3;
        public const int CEVT_UI4 = 19;
        public const int CEVT_FILETIME = 64;
        public const int CEVT_LPWSTR = 31;
        public const int CEVT_BLOB = 65;
        public const int CEVT_BOOL = 11;
        public const int CEVT_R8 = 5;

        public const int PIMPR_CATEGORIES = 0x0110001F;
        public const int PIMPR_BODY_TEXT = 0x101F001F;
        public const int PIMPR_FILEAS = 0x0080001F;
        public const int PIMPR_TITLE = 0x0081001F;
        public const int PIMPR_FIRST_NAME = 0x0082001F;
        public const int PIMPR_MIDDLE_NAME = 0x0083001F;
        public const int PIMPR_LAST_NAME = 0x0084001F;
        public const int PIMPR_SUFFIX = 0x0085001F;
        public const int PIMPR_YOMI_FIRSTNAME = 0x0087001F;
        public const int PIMPR_YOMI_LASTNAME = 0x0088001F;
        public const int PIMPR_YOMI_COMPANY = 0x0089001F;
        public const int PIMPR_COMPANY_NAME = 0x008A001F;
        public const int PIMPR_DEPARTMENT = 0x008B001F;
        public const int PIMPR_JOB_TITLE = 0x008C001F;
        public const int PIMPR_OFFICE_LOCATION = 0x008E001F;
        public const int PIMPR_ASSISTANT_NAME = 0x008F001F;
        public const int PIMPR_EMAIL1_ADDRESS = 0x0090001F;
        public const int PIMPR_EMAIL2_ADDRESS = 0x0091001F;
        public const int PIMPR_EMAIL3_ADDRESS = 0x0092001F;
        public const int PIMPR_MOBILE_TELEPHONE_NUMBER = 0x0096001F;
        public const int PIMPR_BUSINESS_TELEPHONE_NUMBER = 0x0097001F;
        public const int PIMPR_BUSINESS2_TELEPHONE_NUMBER = 0x0098001F;
        public const int PIMPR_HOME_TELEPHONE_NUMBER = 0x0099001F;
        public const int PIMPR_HOME2_TELEPHONE_NUMBER = 0x009A001F;
        public const int PIMPR_BUSINESS_FAX_NUMBER = 0x009B001F;
        public const int PIMPR_HOME_FAX_NUMBER = 0x009C001F;
        public const int PIMPR_CAR_TELEPHONE_NUMBER = 0x009E001F;
        public const int PIMPR_RADIO_TELEPHONE_NUMBER = 0x009F001F;
        public const int PIMPR_PAGER_NUMBER = 0x009D001F;
        public const int PIMPR_ASSISTANT_TELEPHONE_NUMBER = 0x00A1001F;
        public const int PIMPR_SPOUSE = 0x00A5001F;
        public const int PIMPR_CHILDREN = 0x00A6001F;
        public const int PIMPR_WEB_PAGE = 0x00A7001F;
        public const int PIMPR_BUSINESS_ADDRESS_STREET = 0x00C1001F;
        public const int PIMPR_BUSINESS_ADDRESS_CITY = 0x00C2001F;
        public const int PIMPR_BUSINESS_ADDRESS_STATE = 0x00C3001F;
        public const int PIMPR_BUSINESS_ADDRESS_POSTAL_CODE = 0x00C4001F;
        public const int PIMPR_BUSINESS_ADDRESS_COUNTRY = 0x00C5001F;
        public const int PIMPR_HOME_ADDRESS_STREET = 0x00D1001F;
        public const int PIMPR_HOME_ADDRESS_CITY = 0x00D2001F;
        public const int PIMPR_HOME_ADDRESS_STATE = 0x00D3001F;
        public const int PIMPR_HOME_ADDRESS_POSTAL_CODE = 0x00D4001F;
        public const int PIMPR_HOME_ADDRESS_COUNTRY = 0x00D5001F;
        public const int PIMPR_OTHER_ADDRESS_STREET = 0x00E1001F;
        public const int PIMPR_OTHER_ADDRESS_CITY = 0x00E2001F;
        public const int PIMPR_OTHER_ADDRESS_STATE = 0x00E3001F;
        public const int PIMPR_OTHER_ADDRESS_POSTAL_CODE = 0x00E4001F;
        public const int PIMPR_OTHER_ADDRESS_COUNTRY = 0x00E5001F;

    }
    public class PIMPR4 : PIMPR
    {
        /// <summary>
        /// The low word 0x0005 is CEVT_R8, a double-valued date, while PIMPR5 redeclares the same
        /// property with 0x0040 = CEVT_FILETIME.
        /// </summary>
        public const int PIMPR_BIRTHDAY = 0x00F00005;
        public const int PIMPR_ANNIVERSARY = 0x00F10005;
    }
    /// <summary>
    /// Its constants hide the same-named PIMPR4-style ones by name only; which class is referenced
    /// decides the ID used.
    /// </summary>
    public class PIMPR5 : PIMPR
    {
        public const int CEVT_PIM_STREAM = 100;
        public const int CEVT_PIM_AUTO_I4 = 102;

        public const int PIMPR_BIRTHDAY = 0x00F00040;
        public const int PIMPR_ANNIVERSARY = 0x00F10040;
        public const int PIMPR_NICKNAME = 0x0086001F;
        public const int PIMPR_MANAGER = 0x008D001F;
        public const int PIMPR_IM1_ADDRESS = 0x0093001F;
        public const int PIMPR_IM2_ADDRESS = 0x0094001F;
        public const int PIMPR_IM3_ADDRESS = 0x0095001F;
        public const int PIMPR_COMPANY_TELEPHONE_NUMBER = 0x00A0001F;
        public const int PIMPR_SMS = 0x10A2001F;
        public const int PIMPR_MMS = 0x10A3001F;
        public const int PIMPR_RINGTONE = 0x00A8001F;
        public const int PIMPR_CUSTOMERID = 0x00A9001F;
        public const int PIMPR_GOVERNMENTID = 0x00AA001F;
        public const int PIMPR_ACCOUNT_NAME = 0x00AB001F;
        /// <summary>
        /// The low word 0x0013 = 19 is CEVT_UI4, and PIMPR_PICTURE below ends in 0x0064 = 100,
        /// CEVT_PIM_STREAM.
        /// </summary>
        public const int PIMPR_SMARTPROP = 0x00F80013;
        public const int PIMPR_PICTURE = 0x00FF0064;
        public const int PIMPR_YOMI_FILEAS = 0x0101001F;
        public const int PIMPR_SIM_PHONE = 0x0003001F;
    }
}
