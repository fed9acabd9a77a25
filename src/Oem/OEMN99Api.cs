/*
 * Decides whether and how the user must choose between the two SIM cards of a dual-SIM device, and
 * returns a user-facing error text when that fails. AutoSelect is the only way in, since the
 * constructor is private. It opens a native session, then reads both cards into SimCardInformation
 * objects. It checks that at least one card is usable and shows the native selection window only
 * when a choice is still needed. The session is closed again in a finally block. Each
 * SimCardInformation is an immutable snapshot of one card: disabled flag, active flag and IMSI.
 */
using System.Text;

namespace Imps.Client.Mobile.Api.Oem
{
    public class SimCardInformation
    {
        private bool m_bDisabled;
        private bool m_bActive;
        private string m_strImsi;

        public SimCardInformation(bool bDisabled, bool bActive, string strImsi)
        {
            m_bDisabled = bDisabled;
            m_bActive = bActive;
            m_strImsi = strImsi;
        }

        public bool Exists
        {
            // A card counts as present when its IMSI is non-empty; GetCardInfo passes
            // sb.ToString(), so the IMSI is never null here.
            get { return m_strImsi.Length > 0; }
        }
        public bool Disabled
        {
            get { return m_bDisabled; }
        }
        public bool Active
        {
            get { return m_bActive; }
        }
        public string Imsi
        {
            get { return m_strImsi; }
        }
        // 是否可以选择此卡
        public bool CanActive
        {
            // A card is selectable only when it is present and not disabled; a present but
            // disabled card gives false.
            get { return Exists && !Disabled; }
        }
    }

    public class Oem_N99
    {
        /// <summary>
        /// Both fields stay null until Load runs, and Load sets them to null again for a card whose
        /// info cannot be read.
        /// </summary>
        private SimCardInformation m_Info1;
        private SimCardInformation m_Info2;

        public SimCardInformation Info1
        {
            get { return m_Info1; }
        }
        public SimCardInformation Info2
        {
            get { return m_Info2; }
        }

        private Oem_N99()
        {
        }

        // 自动选择
        public static bool AutoSelect(out string strError)
        {
            Oem_N99 oem = new Oem_N99();
            // Holds the generic failure text until a more specific message replaces it on a
            // failing path.
            strError = "选择电话卡失败！";
            if (oem.Open())
            {
                // The session opened here is closed on every path out.
                try
                {
                    if (oem.Load())
                    {
                        if (oem.CanSelect())
                        {
                            if (oem.NeedSelect())
                            {
                                if (N99Api.OEMN99_ShowNetSelectWindow())
                                    return true;
                                else
                                {
                                    strError = "选择SIM卡失败！";
                                    return false;
                                }
                            }
                            // Reached when at least one card is usable and no choice is needed,
                            // for example when the only usable card is already active.
                            return true;
                        }
                        else
                        {
                            // CanSelect returned false, so no card is usable. With no card present
                            // Count is 0 and the user is asked to insert one. Otherwise every
                            // present card is disabled.
                            if (oem.Count == 0)
                                strError = "没有可用的SIM卡，请插入SIM卡！";
                            else
                                strError = "SIM卡被禁用，请激活SIM卡！";
                            return false;
                        }
                    }
                    else
                    {
                        strError = "读取SIM卡信息失败！";
                        return false;
                    }
                }
                finally
                {
                    oem.Dispose();
                }
            }
            else
            {
                strError = "系统版本错误！";
                return false;
            }
        }

        // 打开OEM
        private bool Open()
        {
            return N99Api.OemN99_Open();
        }
        // 载入SIM卡信息
        private bool Load()
        {
            m_Info1 = GetCardInfo(1);
            m_Info2 = GetCardInfo(2);
            // Both cards must be readable; one failed read makes Load fail and AutoSelect reports
            // a read error.
            return m_Info1 != null && m_Info2 != null;
        }
        // 设置可见SIM卡
        private bool SetActiveCard(int nCard)
        {
            System.Diagnostics.Debug.Assert(nCard == 1 || nCard == 2);
            System.Diagnostics.Debug.Assert(m_Info1 != null && m_Info2 != null);
            // The assertions only act in debug builds; this check keeps release builds from
            // dereferencing a null card.
            if (m_Info1 == null || m_Info2 == null)
                return false;

            // A request for a card that is not selectable, or for a number other than 1 or 2,
            // returns false without a native call.
            if (nCard == 1 && m_Info1.CanActive)
                return N99Api.OemN99_SetActiveCard(1);
            else if (nCard == 2 && m_Info2.CanActive)
                return N99Api.OemN99_SetActiveCard(2);
            else
                return false;
        }
        // 可用SIM卡数目
        private int Count
        {
            get
            {
                // Counts present cards whether disabled or not, e.g. card 1 present and disabled
                // plus card 2 absent gives 1.
                int n = 0;
                if (Info1.Exists)
                    n += 1;
                if (Info2.Exists)
                    n += 1;
                return n;
            }
        }


        /// <summary>
        /// Closes the OEM session; AutoSelect calls it once Open has succeeded.
        /// </summary>
        private void Dispose()
        {
            N99Api.OemN99_Close();
        }
        // 取得SIM信息
        private SimCardInformation GetCardInfo(int nCard)
        {
            // These start values go to the native call by reference; the values after the call are
            // stored only when it returns true.
            bool bDisable = true;
            bool bActive = false;
            // The capacity of 64 is also passed as the buffer length, so the IMSI is limited to
            // what fits in it.
            StringBuilder sb = new StringBuilder(64);

            if (N99Api.OemN99_GetSimCardInfo(nCard, ref bDisable, ref bActive, sb, sb.Capacity))
                return new SimCardInformation(bDisable, bActive, sb.ToString());
            else
                return null;
        }

        // 是否可以选择
        private bool CanSelect()
        {
            if (!Info1.CanActive &&
                !Info2.CanActive)
                return false;
            else
                return true;
        }
        // 是否需要选择
        private bool NeedSelect()
        {
            // Worked cases: both cards usable gives true. Card 1 usable but inactive with card 2
            // unusable gives true. Card 1 usable and already active with card 2 unusable gives
            // false, and AutoSelect then succeeds without showing the window.
            if (Info1.CanActive &&
                Info2.CanActive)
                return true;
            else if (Info1.CanActive &&
                !Info1.Active)
                return true;
            else if (Info2.CanActive &&
                !Info2.Active)
                return true;
            else
                return false;
        }
    }
}
