/*
 * Exposes two native SMS-sending entry points of FetionTool.dll as static methods, each returning
 * the native call's bool result.
 */
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Sms
{
	/// <summary>
	/// Summary description for SmsApi.
	/// </summary>
	public class SmsApi
	{
		[DllImport("FetionTool.dll",EntryPoint="apiSendSms")]
		public static extern bool SendSms(string strPhoneNumber,string strBody);

		[DllImport("FetionTool.dll",EntryPoint="apiSendSmsUnicode")]
		public static extern bool SendSmsUnicode(string strPhoneNumber,string strBody);
	}
}
