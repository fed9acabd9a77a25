/*
 * Declares FetionTool.dll entry points that turn a native message rule on or off, ask whether it
 * is running, register it and restart it. EnableFetionMapiRule takes only a window handle.
 * EnableFetionMapiRuleEx also takes separate bool switches for Fetion messages and for system SMS
 * (removal from the system inbox, marking as read) and a string of prefixes.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.MapiRule
{
    public class MapiRuleApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiEnableFetionMapiRule")]
        public static extern bool EnableFetionMapiRule(IntPtr hWnd);
        [DllImport("FetionTool.dll", EntryPoint = "apiEnableFetionMapiRuleEx")]
        public static extern bool EnableFetionMapiRuleEx(IntPtr hFetionWnd, bool bFetionMessage, bool bFetionMessageRemoveFromSystemInbox, bool bSystemSMS, bool bSystemSMSRemoveFromSystemInbox, bool bSystemSMSSetRead, string strFetionPrefixs);
        [DllImport("FetionTool.dll", EntryPoint = "apiDisableFetionMapiRule")]
        public static extern bool DisableFetionMapiRule();
        [DllImport("FetionTool.dll", EntryPoint = "apiIsFetionMapiRuleRunning")]
        public static extern bool IsFetionMapiRuleRunning();
        [DllImport("FetionTool.dll", EntryPoint = "apiRegisterFetionMapiRule")]
        public static extern bool RegisterFetionMapiRule();
        [DllImport("FetionTool.dll", EntryPoint = "apiRestartFetionMapiRule")]
        public static extern bool RestartFetionMapiRule();
    }
}
