/*
 * Exposes two FetionTool.dll entry points that take a DLL path string and return the native int
 * result unchanged to the caller.
 */
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Com
{
    public class ComApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiRegisterComDll")]
        public static extern int RegisterComDll(string strDll);
        [DllImport("FetionTool.dll", EntryPoint = "apiUnregisterComDll")]
        public static extern int UnregisterComDll(string strDll);
    }
}
