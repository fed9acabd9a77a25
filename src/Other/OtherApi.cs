/*
 * Declares two FetionTool.dll entry points: one passes a string to a window handle, the other
 * fills a caller-allocated StringBuilder with an IMSI value.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Other
{
    public class OtherApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiTextOut")]
        public static extern void TextOut(IntPtr hWnd, string str);
        [DllImport("FetionTool.dll", EntryPoint = "apiGetIMSI")]
        public static extern void GetIMSI(StringBuilder strValueBuf);
    }
}
