/*
 * Makes one pass over the library and prints what comes back. It dials a number and lists the call
 * log, then adds a contact through POOM and finds it again by its mobile number. It then tries the
 * dual-SIM auto selection, converts a text to HTML and prints the helper's device flags.
 */
using System;
using Imps.Client.Mobile.Api.Call;
using Imps.Client.Mobile.Api.Oem;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Api.shnotify;
using velralix;

/// <summary>
/// A few calls of the library on the device stand-in, and what came back.
/// </summary>
class Program
{
	static void Main()
	{
		CallManager.MakeCall("10086");
		foreach (CallLogEntry call in PhoneManager.GetPhoneManagerInstance().GetPhoneLogColl())
			Console.WriteLine("call log: {0} {1} at {2}", call.iom, call.Number, call.StartTime);

		PoomApi.OpenPoom(IntPtr.Zero);
		// The contact becomes findable only once SaveContact has run, so the lookup by number
		// below must come after the save.
		IntPtr handle = PoomApi.AddContact();
		PoomApi.ContactSetValueEx(handle, PIMPR.PIMPR_FIRST_NAME, "San");
		PoomApi.ContactSetValueEx(handle, PIMPR.PIMPR_LAST_NAME, "Zhang");
		PoomApi.ContactSetValueEx(handle, PIMPR.PIMPR_MOBILE_TELEPHONE_NUMBER, "13800138000");
		PoomApi.SaveContact(handle);
		PoomApi.ReleaseContact(handle);
		using (CPhoneContact contact = CPhoneContact.GetContactById(PoomApi.FindContactPhoneNumber("13800138000")))
			Console.WriteLine("contact: {0}, mobile {1}", contact.FullName, contact.MobileTelephoneNumber);
		PoomApi.ClosePoom();

		string error;
		// When no choice is made, AutoSelect's out parameter holds the message that is printed in
		// place of the result.
		Console.WriteLine("SIM choice: " + (Oem_N99.AutoSelect(out error) ? "made" : error));
		Console.WriteLine("HTML: " + shnotify_regex.ConvertToHtml("call 13800138000 or see www.example.com"));
		Console.WriteLine("device: Pocket PC {0}, VGA {1}, Chinese {2}, emulator {3}", helper.IsPPC, helper.IsVGA, helper.IsCHS, helper.IsEmulator);
	}
}
