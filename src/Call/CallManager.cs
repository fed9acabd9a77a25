namespace Imps.Client.Mobile.Api.Call
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct PhoneMakeCallInfo
    {
        public IntPtr cbSize;
        public IntPtr dwFlags;
        public IntPtr pszDestAddress;
    }

    internal class CallApi
    {
        [DllImport("phone.dll", EntryPoint="PhoneMakeCall")]
        public static extern IntPtr PhoneMakeCall(ref PhoneMakeCallInfo ppmci);
    }

    public class CallManager
    {
        // Flags
        private static long PMCF_DEFAULT = 0x00000001;
        private static long PMCF_PROMPTBEFORECALLING = 0x00000002;

        /// <summary>
        /// Dials without a confirmation prompt.
        /// </summary>
        public static void MakeCall(string phoneNo)
        {
            MakeCall(phoneNo, false);
        }

        private static unsafe void MakeCall(string phoneNo, bool PromptBeforeCall)
        {
            // The native side reads the number as a null-terminated wide string, so the terminator
            // is appended before the char array is pinned.
            phoneNo = phoneNo + '\0';
            // Fill our structure
            PhoneMakeCallInfo pmci = new PhoneMakeCallInfo();
            // cbSize must hold the marshalled size of the struct before the call.
            pmci.cbSize = (IntPtr)Marshal.SizeOf(pmci);

            // The pointer is valid only inside this fixed block, so PhoneMakeCall has to run
            // before the block ends.
            fixed (char* p = &(phoneNo.ToCharArray()[0]))
            {
                pmci.pszDestAddress = (IntPtr)p;
                // Dial the number. true/false determines if the you want to
                // be prompted before the call is made.
                if (PromptBeforeCall)
                    pmci.dwFlags = (IntPtr)PMCF_PROMPTBEFORECALLING;
                else
                    pmci.dwFlags = (IntPtr)PMCF_DEFAULT;

                // The returned value is not checked, so a failed dial is not reported to the
                // caller.
                CallApi.PhoneMakeCall(ref pmci);
            }
        }
    }
}
