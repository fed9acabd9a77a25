/*
 * Declares P/Invoke entry points into the Windows CE libraries coredll.dll and aygshell.dll, so
 * managed code can call native window, input, process, memory, disk, locale and power functions
 * directly. No managed logic sits in between: arguments are marshalled as declared, results come
 * back as raw native return values, and any handles or memory handed out stay the caller's to
 * release.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api
{
    /// <summary>
    /// Win32 API 集合
    /// </summary>
    public class Win32Api
    {
        #region Required Pinvoke

        /// <summary>
        /// PostMessage queues the message and returns without waiting, while SendMessage below
        /// blocks until the target window has processed it; both carry wParam and lParam as 32-bit
        /// ints.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int PostMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        [DllImport("coredll.dll")]
        public static extern IntPtr OpenProcess(int dwDesiredAccess, int bInheritHandle,
          int dwProcessId);

        [DllImport("coredll.dll")]
        public static extern int GetUserDefaultLCID();

        [DllImport("coredll.dll")]
        public static extern int ReleaseMutex(IntPtr hMutex);

        /// <summary>
        /// A nonzero bInitialOwner makes the calling thread own the mutex on creation; ownership is
        /// given up with ReleaseMutex and the handle itself with CloseHandle.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, int bInitialOwner,
          string lpName);

        /// <summary>
        /// SetLastError = true makes the runtime save the native error code so
        /// Marshal.GetLastWin32Error can read it after the call.
        /// </summary>
        [DllImport("aygshell.dll", SetLastError = true)]
        public static extern UInt32 SHCameraCapture(IntPtr pshcc);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr GetFocus();

        [DllImport("coredll.dll")]
        public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

        [DllImport("coredll.dll")]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        [DllImport("aygshell.dll")]
        public static extern int SHRecognizeGesture(Win32Struct.SHRGINFO shrg);

        [DllImport("coredll.dll")]
        public static extern IntPtr GetCapture();

        [DllImport("coredll.dll")]
        public static extern int TerminateProcess(IntPtr hProcess, int uExitCode);

        [DllImport("coredll.dll")]
        public static extern int GetDiskFreeSpace(string lpRootPathName,
           ref int lpSectorsPerCluster, ref int lpBytesPerSector, ref int lpNumberOfFreeClusters,
           ref int lpTotalNumberOfClusters);

        /// <summary>
        /// The Ex form reports byte counts as 64-bit values, so sizes beyond what a 32-bit int can
        /// hold are not cut off.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int GetDiskFreeSpaceEx(string lpDirectoryName,
           ref long lpFreeBytesAvailableToCaller, ref long lpTotalNumberOfBytes,
           ref long lpTotalNumberOfFreeBytes);


        [DllImport("coredll.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        [DllImport("coredll.dll")]
        public static extern int GetFileAttributes(string lpFileName);

        [DllImport("coredll.dll")]
        public static extern int SetFileAttributes(string lpFileName, int dwFileAttributes);

        [DllImport("coredll.dll")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// lpvParam receives the answer in a caller-supplied buffer whose byte size goes in uParam;
        /// helper reads platform strings this way.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int SystemParametersInfo(int uAction, int uParam,
          byte[] lpvParam, int fuWinIni);

        /// <summary>
        /// lpszPath must be created with enough capacity for the path before the call, since the
        /// native side writes into its buffer.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, System.Text.StringBuilder lpszPath, int nFolder, int fCreate);

        [DllImport("coredll.dll")]
        public static extern int SHCreateShortcut(string szShortcut, string szTarget);

        [DllImport("coredll.dll")]
        public static extern int GetDesktopWindow();

        [DllImport("coredll.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("coredll.dll")]
        public static extern int GetSystemDefaultUILanguage();

        [DllImport("coredll.dll")]
        public static extern int GetSystemDefaultLCID();

        [DllImport("coredll.dll")]
        public static extern int GetUserDefaultUILanguage();

        /// <summary>
        /// The eight trailing int parameters take the place of the native pointer, flag and
        /// structure arguments, so callers can only pass plain numbers for them, as their names
        /// ask, zero.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int CreateProcess(string lpApplicationName,
            string lpCommandLine, int zero1, int zero2, int zero3, int zero4,
            int zero5, int zero6, int zero7, int zero8);

        [DllImport("coredll.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo);

        [DllImport("coredll.dll")]
        public static extern int SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Memory from LocalAlloc or LocalReAlloc stays allocated until passed to LocalFree;
        /// LocalReAlloc may return a different pointer than the one it was given.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern IntPtr LocalAlloc(int wFlags, int wBytes);

        [DllImport("coredll.dll")]
        public static extern int LocalFree(IntPtr hMem);

        [DllImport("coredll.dll")]
        public static extern IntPtr LocalReAlloc(IntPtr hMem, int wBytes, int wFlags);

        [DllImport("coredll.dll")]
        public static extern int CloseHandle(IntPtr hObject);

        [DllImport("coredll.dll")]
        public static extern int GetLastError();

        [DllImport("coredll.dll")]
        public static extern int SetSystemPowerState(string pwsSystemState,int StateFlags,int Options);
        #endregion
    }
}
