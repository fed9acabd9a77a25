/*
 * Declares the platform SIM Manager calls in cellcore, two phonebook read and write calls routed
 * through the helper library, and the constants and sequential structs they use. A caller gets a
 * SIM handle from SimInitialize and passes it to the status, capability and phonebook calls, then
 * ends with SimDeinitialize. The cellcore calls return the native HRESULT in an IntPtr, and
 * IntPtr.Zero means success.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Poom
{
    public class SimApi
    {
        // Storage types
        public const int SIM_PBSTORAGE_EMERGENCY = 0x00000001;
        /// <summary>
        /// Each storage value is a single bit, so several can be ORed into a mask, while a
        /// dwLocation argument names one of them.
        /// </summary>
        public const int SIM_PBSTORAGE_FIXEDDIALING = 0x00000002;
        public const int SIM_PBSTORAGE_LASTDIALING = 0x00000004;
        public const int SIM_PBSTORAGE_OWNNUMBERS = 0x00000008;
        public const int SIM_PBSTORAGE_SIM = 0x00000010;

        // Capability Types
        public const int SIM_CAPSTYPE_PBENTRYLENGTH = 0x00000001;
        public const int SIM_CAPSTYPE_PBSTORELOCATIONS = 0x00000002;
        public const int SIM_CAPSTYPE_LOCKFACILITIES = 0x00000004;
        public const int SIM_CAPSTYPE_PBINDEXRANGE = 0x00000008;
        public const int SIM_CAPSTYPE_LOCKINGPWDLENGTHS = 0x00000010;
        public const int SIM_CAPSTYPE_MSGMEMORYLOCATIONS = 0x00000020;
        public const int SIM_CAPSTYPE_ALL = 0x0000003F;

        // Address Types
        public const int SIM_ADDRTYPE_UNKNOWN  = 0x00000000;   
        /// <summary>
        /// Address types and the numbering plans below are consecutive codes, not bits, so exactly
        /// one value goes into dwAddressType or dwNumPlan.
        /// </summary>
        public const int SIM_ADDRTYPE_INTERNATIONAL = 0x00000001;   
        public const int SIM_ADDRTYPE_NATIONAL = 0x00000002;   
        public const int SIM_ADDRTYPE_NETWKSPECIFIC = 0x00000003;   
        public const int SIM_ADDRTYPE_SUBSCRIBER = 0x00000004;   
        public const int SIM_ADDRTYPE_ALPHANUM = 0x00000005;   
        public const int SIM_ADDRTYPE_ABBREV = 0x00000006;   

        // Numbering Plans
        public const int SIM_NUMPLAN_UNKNOWN = 0x00000000;
        public const int SIM_NUMPLAN_TELEPHONE = 0x00000001;
        public const int SIM_NUMPLAN_DATA = 0x00000002;
        public const int SIM_NUMPLAN_TELEX = 0x00000003;
        public const int SIM_NUMPLAN_NATIONAL = 0x00000004;
        public const int SIM_NUMPLAN_PRIVATE = 0x00000005;
        public const int SIM_NUMPLAN_ERMES = 0x00000006;

        /// <summary>
        /// Sequential layout mirrors the native phonebook entry. The two strings are raw char
        /// pointers, so filling them needs unsafe code with pinned buffers; the read and write
        /// declarations below take the same fields as separate arguments instead.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SIMPHONEBOOKENTRY
        {
            public uint cbSize;
            public uint dwParams;
            public unsafe char* lpszAddress;
            public uint dwAddressType;
            public uint dwNumPlan;
            public unsafe char* lpszText;
        };

        /// <summary>
        /// lpfnCallBack is declared as an int, so no delegate can be marshalled through this
        /// signature. On success the new handle comes back in hSim.
        /// </summary>
        [DllImport("cellcore", EntryPoint = "SimInitialize")]
        public static extern IntPtr SimInitialize(int dwFlags, int lpfnCallBack, int dwParam, ref IntPtr hSim);

        [DllImport("cellcore", EntryPoint = "SimDeinitialize")]
        public static extern IntPtr SimDeinitialize(IntPtr hSim);

        [DllImport("cellcore", EntryPoint = "SimGetPhonebookStatus")]
        public static extern IntPtr SimGetPhonebookStatus(IntPtr hSim, int dwLocation, ref int lpdwUsed, ref int lpdwTotal);

        [StructLayout(LayoutKind.Sequential)]
        public struct SimLockingPwdLength
        {
            public uint dwFacility;
            public uint dwPasswordLength;
        };
        
        /// <summary>
        /// Set cbSize to Marshal.SizeOf(typeof(SimCaps)) before the call. The ten
        /// rgLockingPwdLengths fields take the place of an inline array, since sequential layout
        /// puts them back to back, and dwNumLockingPwdLengths tells how many of them hold data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SimCaps
        {
            public uint cbSize;
            public uint  dwParams;
            public uint  dwPBStorages;
            public uint  dwMinPBIndex;
            public uint dwMaxPBIndex;
            public uint dwMaxPBEAddressLength;
            public uint dwMaxPBETextLength;
            public uint dwLockFacilities;
            public uint   dwReadMsgStorages;
            public uint dwWriteMsgStorages;
            public uint  dwNumLockingPwdLengths;
            public SimLockingPwdLength rgLockingPwdLengths0;
            public SimLockingPwdLength rgLockingPwdLengths1;
            public SimLockingPwdLength rgLockingPwdLengths2;
            public SimLockingPwdLength rgLockingPwdLengths3;
            public SimLockingPwdLength rgLockingPwdLengths4;
            public SimLockingPwdLength rgLockingPwdLengths5;
            public SimLockingPwdLength rgLockingPwdLengths6;
            public SimLockingPwdLength rgLockingPwdLengths7;
            public SimLockingPwdLength rgLockingPwdLengths8;
            public SimLockingPwdLength rgLockingPwdLengths9;
        };

        /// <summary>
        /// dwCapsType takes a SIM_CAPSTYPE_* value, and SIM_CAPSTYPE_ALL (0x3F) is the OR of all
        /// six flags.
        /// </summary>
        [DllImport("cellcore", EntryPoint = "SimGetDevCaps")]
        public static extern IntPtr SimGetDevCaps(IntPtr hSim, int dwCapsType, ref SimCaps lpSimCaps );

        [DllImport("FetionTool.dll", EntryPoint = "apiSimWritePhonebookEntry")]
        public static extern IntPtr SimWritePhonebookEntry(IntPtr hSim, int dwLocation, int dwIndex, int dwParams, string lpszAddress, int dwAddressType, int dwNumPlan, string lpszText);

        /// <summary>
        /// Results come back through the ref ints and the two StringBuilders. Give each builder a
        /// capacity of at least its length argument, because the native buffer is sized from that
        /// capacity.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiSimReadPhonebookEntry")]
        public static extern IntPtr SimReadPhonebookEntry(IntPtr hSim, uint dwLocation, uint dwIndex, ref int dwParams, StringBuilder lpszAddress, int addressBufLen, ref int dwAddressType, ref int dwNumPlan, StringBuilder lpszText, int textBufLen);

        [DllImport("cellcore", EntryPoint = "SimDeletePhonebookEntry")]
        public static extern IntPtr SimDeletePhonebookEntry(IntPtr hSim, uint dwLocation, uint dwIndex);

        /// <summary>
        /// The last-error value is per thread and is overwritten by later calls, so read it
        /// straight after the failing call on the same thread.
        /// </summary>
        [DllImport("CoreDll.dll", EntryPoint = "GetLastError")]
        public static extern int GetLastError();

    }
}
