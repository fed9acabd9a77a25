/*
 * Declares the types and coredll.dll bindings for the Windows CE notification LED driver.
 * NLedGetDeviceCount and NLedGetDeviceSupports both bind the single native NLedGetDeviceInfo
 * function with different output structs. The ID argument must therefore match the struct passed:
 * NLED_COUNT_INFO_ID with NLED_COUNT_INFO, and NLED_SUPPORTS_INFO_ID with NLED_SUPPORTS_INFO.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Notify
{
    public class PlayShakeApi
    {
        /// <summary>
        /// Its members take the values 0, 1 and 2 in order, the same codes
        /// NLED_SETTINGS_INFO.OffOnBlink uses, so a LedState can be cast to int for that field.
        /// </summary>
        public enum LedState
        {
            Off,
            On,
            Blink,
        }

        /// <summary>
        /// These IDs tell the native info and set calls which structure sits behind the pointer;
        /// NLedSetDevice is used with NLED_SETTINGS_INFO_ID and an NLED_SETTINGS_INFO.
        /// </summary>
        public const int NLED_COUNT_INFO_ID = 0;
        public const int NLED_SUPPORTS_INFO_ID = 1;
        public const int NLED_SETTINGS_INFO_ID = 2;

        public struct NLED_COUNT_INFO
        {
            public UInt32 cLeds;
        }	// Num of LEDs
        public struct NLED_SUPPORTS_INFO
        {
            public UInt32 LedNum;
            public Int32 lCycleAdjust;
            /// <summary>
            /// Boolean fields in a sequential struct marshal as 4-byte Win32 BOOL values by
            /// default, which keeps the layout int-sized per flag.
            /// </summary>
            public Boolean fAdjustTotalCycleTime;
            public Boolean fAdjustOnTime;
            public Boolean fAdjustOffTime;
            public Boolean fMetaCycleOn;                  // Meta Cycle of 0 = forever
            public Boolean fMetaCycleOff;                 // Meta Cycle of 0 = forever
        }
        public struct NLED_SETTINGS_INFO
        {
            public Int32 LedNum;				    // LED Number (0 based)
            public Int32 OffOnBlink;			    // 0 = Off, 1 = On, 2 = Blink
            public Int32 TotalCycleTime;			// Total Cycle time (msec)
            public Int32 OnTime;			    // On time (msec)
            public Int32 OffTime;			        // Off time (mesc)
            public Int32 MetaCycleOn;		    // # MetaCycles to blink (0=forever)
            public Int32 MetaCycleOff;		    // # MetaCycles to be off (0=forever)
        }


        [DllImport("coredll.dll", EntryPoint = "NLedGetDeviceInfo", SetLastError = true)]
        public static extern bool NLedGetDeviceCount(
            Int16 nID, ref PlayShakeApi.NLED_COUNT_INFO pOutput);

        [DllImport("coredll.dll", EntryPoint = "NLedGetDeviceInfo", SetLastError = true)]
        public static extern bool NLedGetDeviceSupports(
            Int16 nID, ref PlayShakeApi.NLED_SUPPORTS_INFO pOutput);

        /// <summary>
        /// SetLastError is set, so after a false return the driver error can be read with
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool NLedSetDevice(
            Int16 nID, ref PlayShakeApi.NLED_SETTINGS_INFO pOutput);
    }
}
