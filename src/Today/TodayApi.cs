/*
 * Declares the window-message ids, copy-data tokens and update reasons shared with the native
 * home-screen module, plus P/Invoke entry points into FetionTool.dll that start, feed, enable and
 * register it.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Today
{
	/// <summary>
	/// Summary description for TodayApi.
	/// </summary>
	public class TodayApi
	{
		public const int WM_USER						= 0x0400;
		/// <summary>
		/// Ids are consecutive from WM_USER + 100, that is 0x0464 for the start message through
		/// 0x046C for the alive query, so inserting a value would shift every later id.
		/// </summary>
		public const int FWM_FETION_START				= WM_USER + 100;
		public const int FWM_FETION_END					= FWM_FETION_START + 1;
		public const int FWM_HORT_START					= FWM_FETION_START + 2;
		public const int FWM_HORT_END					= FWM_FETION_START + 3;
		public const int FWM_HORT_CLEAR					= FWM_FETION_START + 4;
		public const int FWM_HORT_BEGIN_UPDATE			= FWM_FETION_START + 5;
		public const int FWM_HORT_END_UPDATE			= FWM_FETION_START + 6;
		public const int FWM_HORT_QUERY_UPDATE			= FWM_FETION_START + 7;
		public const int FWM_HORT_IS_FETION_ALIVE		= FWM_FETION_START + 8;

		public enum enumCopyDataToken_to_Fetion
		{
			CDTOKEN_TODAY	   = 0,
			CDTOKEN_MAPIRULE   = 1,
		}

		public enum enumCopyDataToken_from_Fetion
		{
			CDTOKEN_UPDATE   = 0,
		}

		/// <summary>
		/// Sent as the wParam of the begin-update message.
		/// </summary>
		public enum enumUpdateReason
		{
			UR_NEW_MESSAGE	= 0,
			UR_NORMAL		= 1,
			UR_RESPONSE		= 2,
		}

		[DllImport("FetionTool.dll",EntryPoint="apiInitFetionHorT")]
		public static extern IntPtr InitFetionHorT(IntPtr hSelfWnd);
		[DllImport("FetionTool.dll",EntryPoint="apiClearFetionHorT")]
		public static extern void ClearFetionHorT(IntPtr hWndToday);

		/// <summary>
		/// CharSet.Unicode marshals str as UTF-16; strLen is passed separately, and callers pass
		/// the string's char count.
		/// </summary>
		[DllImport("FetionTool.dll",EntryPoint="apiCopyDataToFetionHorT",CharSet=CharSet.Unicode)]
		public static extern bool CopyDataToFetionHorT(IntPtr hWndToday,IntPtr hWndFetion,int token,string str,int strLen);

		[DllImport("FetionTool.dll",EntryPoint="apiEnableToday")]
		public static extern int EnableToday(bool bEnable);
		[DllImport("FetionTool.dll",EntryPoint="apiRegisterToday")]
		public static extern int RegisterToday(string strDllPath);
		[DllImport("FetionTool.dll",EntryPoint="apiUnregisterToday")]
		public static extern int UnregisterToday();
		[DllImport("FetionTool.dll",EntryPoint="apiStartToday")]
		public static extern int StartToday();
		[DllImport("FetionTool.dll",EntryPoint="apiStopToday")]
		public static extern int StopToday();
	}
}
