/*
 * Imports GetPhoto from FetionCameraDLL.dll; it takes a phone number string and returns a bool.
 */
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.FetionApiCSharpWrap.Camera
{
    public class LenovoEt880Api
    {
        [DllImport("FetionCameraDLL.dll")]
        public static extern bool GetPhoto(string strPhoneNumber);
    }
}
