/*
 * Declares helper-library calls that look up, end and start processes by executable name or by
 * window class and title, or shell-open a file. It also adds a managed overload that starts a
 * process without arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Proc
{
    /// <summary>
    /// 进程管理
    /// </summary>
    public class ProcApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiFindProcess")]
        public static extern Int32 FindProcess(string strName);

        [DllImport("FetionTool.dll", EntryPoint = "apiKillProcess")]
        public static extern Boolean KillProcess(string strName);

        [DllImport("FetionTool.dll", EntryPoint = "apiKillProcessByWindowName")]
        public static extern Boolean KillProcessByWindowName(
            string lpClassName, 
            string lpWindowName 
            );

        [DllImport("FetionTool.dll", EntryPoint = "apiStartProcess")]
        public static extern Boolean StartProcess(string strExeName, string strArgs);

        /// <summary>
        /// Passes an empty argument string rather than null, so the native call gets a non-null,
        /// empty command line.
        /// </summary>
        public static bool StartProcess(string strExeName)
        {
            return StartProcess(strExeName,"" );
        }
        [DllImport("FetionTool.dll", EntryPoint = "apiStartAndWaitProcess")]
        public static extern Boolean StartAndWaitProcess(string strExeName, string strArgs);

        [DllImport("FetionTool.dll", EntryPoint = "apiShellOpenFile")]
        public static extern Boolean ShellOpenFile(string strFile  );
    }
}
