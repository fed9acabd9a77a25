/*
 * Declares helper-library calls that register and unregister components from paths and settings.
 * Each returns an Int32 status code whose meaning is defined on the native side.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.reg
{
    /// <summary>
    /// 注册管理
    /// </summary>
    public class RegApi
    {

        /// <summary>
        /// bEnable is marshalled by default as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "apiEnableToday")]
        public static extern Int32 EnableToday(bool bEnable);

        [DllImport("FetionTool.dll", EntryPoint = "apiRegisterToday")]
        public static extern Int32 RegisterToday(string strDllPath);


        [DllImport("FetionTool.dll", EntryPoint = "apiUnregisterToday")]
        public static extern Int32 UnregisterToday(  );

        [DllImport("FetionTool.dll", EntryPoint = "apiRegisterFetion")]
        public static extern Int32 RegisterFetion(string strInstallPath, int HortLines, string strSMSPrefix);

        [DllImport("FetionTool.dll", EntryPoint = "apiUnregisterFetion")]
        public static extern Int32 UnregisterFetion(  );
    }
}
