/*
 * Checks the library's own logic: the call log built from dialled numbers, contacts saved and read
 * back through POOM, dual-SIM auto selection and its messages, wave playback, LEDs, the HTML
 * conversion and the helper's device flags. Several asserts rest on the run's device facts, and
 * the tests that use Facts add lines to those facts for their duration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Imps.Client.Mobile.Api.Call;
using Imps.Client.Mobile.Api.Notify;
using Imps.Client.Mobile.Api.Oem;
using Imps.Client.Mobile.Api.PhoneLog;
using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Api.shnotify;
using velralix;
using Xunit;

namespace Imps.Client.Mobile.Api.Tests
{
	/// <summary>
	/// The library's own logic on the device stand-in.
	/// </summary>
	public class LibraryTests
	{
		/// <summary>
		/// The instance comes from GetPhoneManagerInstance, so the log outlives a single test, and
		/// each log test clears it first.
		/// </summary>
		readonly PhoneManager m_phone = PhoneManager.GetPhoneManagerInstance();

		string[] LoggedNumbers()
		{
			return m_phone.GetPhoneLogColl().Cast<CallLogEntry>().Select(e => e.Number).ToArray();
		}

		[Fact]
		public void DialledNumbersComeBackAsOutgoingCalls()
		{
			m_phone.DeleteAllPhoneLog();
			DateTime before = DateTime.Now.AddSeconds(-1);
			CallManager.MakeCall("10086");
			// An empty number leaves no entry, and the log lists calls newest first.
			CallManager.MakeCall("");
			CallManager.MakeCall("+86 138 0013 8000");
			Assert.Equal(new[] { "+86 138 0013 8000", "10086" }, LoggedNumbers());
			CallLogEntry last = (CallLogEntry)m_phone.GetPhoneLogColl()[0];
			Assert.Equal(CallLogEntry.enumIOM.IOM_OUTGOING, last.iom);
			Assert.True(last.Outgoing);
			Assert.InRange(last.StartTime, before, DateTime.Now.AddSeconds(1));
		}

		[Fact]
		public void CallLogDeletesByIdAndAll()
		{
			m_phone.DeleteAllPhoneLog();
			CallManager.MakeCall("111");
			CallManager.MakeCall("222");
			// Index 0 is the newest entry, the call to 222.
			int id = ((CallLogEntry)m_phone.GetPhoneLogColl()[0]).ID;
			Assert.True(m_phone.DeletePhoneLogById(id));
			Assert.False(m_phone.DeletePhoneLogById(id));
			Assert.Equal(new[] { "111" }, LoggedNumbers());
			Assert.True(m_phone.DeleteAllPhoneLog());
			// An empty log comes back as null rather than as an empty collection.
			Assert.Null(m_phone.GetPhoneLogColl());

			CPhoneLog log = new CPhoneLog();
			Assert.True(log.Open());
			Assert.Null(log.GetLogEntry(0));
			log.Close();
		}

		/// <summary>
		/// Sets pairs of field id and value on a new contact. Its ID stays 0 until SaveContact
		/// assigns the one returned.
		/// </summary>
		static int SaveContact(params object[] idValues)
		{
			IntPtr h = PoomApi.AddContact();
			for (int i = 0; i < idValues.Length; i += 2)
				Assert.True(PoomApi.ContactSetValueEx(h, (int)idValues[i], (string)idValues[i + 1]));
			Assert.Equal(0, PoomApi.GetContactID(h));
			Assert.True(PoomApi.SaveContact(h));
			int id = PoomApi.GetContactID(h);
			PoomApi.ReleaseContact(h);
			return id;
		}

		[Fact]
		public void ContactIsReadBackByIdAndIndex()
		{
			Assert.True(PoomApi.OpenPoom(IntPtr.Zero));
			try
			{
				int id = SaveContact(PIMPR.PIMPR_FIRST_NAME, "San", PIMPR.PIMPR_LAST_NAME, "Zhang",
					PIMPR.PIMPR_MOBILE_TELEPHONE_NUMBER, "13800138000", PIMPR.PIMPR_HOME_TELEPHONE_NUMBER, "010-12345678");
				using (CPhoneContact c = CPhoneContact.GetContactById(id.ToString()))
				{
					Assert.Equal("ZhangSan", c.FullName);
					Assert.Equal("13800138000", c.MobileTelephoneNumber);
					Assert.Equal("010-12345678", c.HomeTelephoneNumber);
					Assert.Equal("", c.BusinessTelephoneNumber);
				}
				// The count itself finds the last contact, and count + 1 yields null.
				using (CPhoneContact c = CPhoneContact.GetContactByIndex(PoomApi.GetContactsCount()))
					Assert.Equal("ZhangSan", c.FullName);
				// The phone lookup matches 010-12345678 despite the dash, while the mobile lookup
				// returns 0 because the number is stored as a home number.
				Assert.Equal(id, PoomApi.FindContactPhoneNumber("01012345678"));
				Assert.Equal(0, PoomApi.FindContactMobilePhoneNumber("01012345678"));
				Assert.Null(CPhoneContact.GetContactByIndex(PoomApi.GetContactsCount() + 1));
			}
			finally
			{
				PoomApi.ClosePoom();
			}
		}

		[Fact]
		public void UnnamedContactGetsThePlaceholderOfTheLocale()
		{
			// the test run's facts: lcid=2052
			Assert.True(PoomApi.OpenPoom(IntPtr.Zero));
			try
			{
				// A contact with no name reads back as the placeholder for locale 2052.
				using (CPhoneContact c = CPhoneContact.GetContactById(SaveContact()))
					Assert.Equal("<未命名>", c.FullName);
			}
			finally
			{
				PoomApi.ClosePoom();
			}
		}

		[Fact]
		public void ContactValuesReachTheStoreWhenSaved()
		{
			Assert.True(PoomApi.OpenPoom(IntPtr.Zero));
			try
			{
				int id = SaveContact(PIMPR.PIMPR_FIRST_NAME, "Si", PIMPR.PIMPR_BUSINESS_TELEPHONE_NUMBER, "555 0100");
				IntPtr h = PoomApi.GetContact_ByID(id);
				// Values set through one handle are not seen through another handle until
				// SaveContact runs.
				Assert.True(PoomApi.ContactSetValue(h, "Nick", "si"));
				Assert.True(PoomApi.ContactSetStream(h, "Photo", new byte[] { 1, 2, 3 }, 3));
				IntPtr other = PoomApi.GetContact_ByID(id);
				System.Text.StringBuilder sb = new System.Text.StringBuilder(16);
				Assert.False(PoomApi.ContactGetValue(other, "Nick", sb, sb.Capacity));
				Assert.True(PoomApi.SaveContact(h));
				PoomApi.ReleaseContact(other);
				other = PoomApi.GetContact_ByID(id);
				Assert.True(PoomApi.ContactGetValue(other, "Nick", sb, sb.Capacity));
				Assert.Equal("si", sb.ToString());
				int len = 1;
				// The one-byte buffer fails and sets len to the 3 bytes needed, which sizes the
				// buffer for the second call.
				Assert.False(PoomApi.ContactGetStream(other, "Photo", new byte[1], ref len));
				byte[] photo = new byte[len];
				Assert.True(PoomApi.ContactGetStream(other, "Photo", photo, ref len));
				Assert.Equal(new byte[] { 1, 2, 3 }, photo);

				System.Text.StringBuilder first = new System.Text.StringBuilder(64), last = new System.Text.StringBuilder(64), phone = new System.Text.StringBuilder(64);
				Assert.True(PoomApi.ContactGetImportantValues_ById(id, first, last, phone));
				Assert.Equal(new[] { "Si", "", "555 0100" }, new[] { first.ToString(), last.ToString(), phone.ToString() });

				Assert.True(PoomApi.DeleteContact(other));
				// Once the contact is deleted, saving the stale handle fails and its id finds
				// nothing.
				Assert.False(PoomApi.SaveContact(h));
				Assert.Equal(IntPtr.Zero, PoomApi.GetContact_ByID(id));
				PoomApi.ReleaseContact(h);
				PoomApi.ReleaseContact(other);
			}
			finally
			{
				PoomApi.ClosePoom();
			}
		}

		/// <summary>
		/// In each case the NetSelect window never appears and switching cards fails. The last case
		/// returns true but still sets a message.
		/// </summary>
		[Theory]
		[InlineData("dualsim=no", false, "系统版本错误！")]
		[InlineData("sim2=unreadable", false, "读取SIM卡信息失败！")]
		[InlineData("sim1=,0,1", false, "没有可用的SIM卡，请插入SIM卡！")]
		[InlineData("sim1=460001,1,1", false, "SIM卡被禁用，请激活SIM卡！")]
		[InlineData("sim1=460001,0,1", true, "选择电话卡失败！")]
		public void AutoSelectWithoutAChoice(string slot, bool selected, string message)
		{
			using (new Facts(slot))
			{
				string error;
				Assert.Equal(selected, Oem_N99.AutoSelect(out error));
				Assert.Equal(message, error);
				Assert.Equal(IntPtr.Zero, Win32Api.FindWindow("NetSelect", null));
				Assert.False(N99Api.OemN99_SetActiveCard(1));
			}
		}

		[Fact]
		public void AutoSelectShowsTheWindowWhenAChoiceIsNeeded()
		{
			// Two usable cards need a choice, so AutoSelect opens NetSelect. The window is gone
			// after SetActiveCard and Close.
			using (new Facts("sim1=460001,0,0", "sim2=460002,0,1"))
			{
				string error;
				Assert.True(Oem_N99.AutoSelect(out error));
				Assert.NotEqual(IntPtr.Zero, Win32Api.FindWindow("NetSelect", null));
				Assert.True(N99Api.OemN99_Open());
				Assert.True(N99Api.OemN99_SetActiveCard(1));
				N99Api.OemN99_Close();
				Assert.Equal(IntPtr.Zero, Win32Api.FindWindow("NetSelect", null));
			}
		}

		[Fact]
		public void PlaysOnlyAWaveFile()
		{
			string wav = Path.GetTempFileName();
			// A file starting with the RIFF and WAVE header plays, while other content or a
			// missing file does not.
			File.WriteAllBytes(wav, System.Text.Encoding.ASCII.GetBytes("RIFF\x24\0\0\0WAVEfmt "));
			Assert.True(PlaySoundApi.PlaySoundWav(wav));
			File.WriteAllText(wav, "not a wave file");
			Assert.False(PlaySoundApi.PlaySoundWav(wav));
			File.Delete(wav);
			Assert.False(PlaySoundApi.PlaySoundWav(wav));
		}

		[Fact]
		public void LedsCountSupportAndBlink()
		{
			PlayShakeApi.NLED_COUNT_INFO count = new PlayShakeApi.NLED_COUNT_INFO();
			Assert.True(PlayShakeApi.NLedGetDeviceCount(PlayShakeApi.NLED_COUNT_INFO_ID, ref count));
			// Two LEDs are reported, LED 1 can blink, and setting LED number 2 fails.
			Assert.Equal(2u, count.cLeds);
			PlayShakeApi.NLED_SUPPORTS_INFO supports = new PlayShakeApi.NLED_SUPPORTS_INFO();
			supports.LedNum = 1;
			Assert.True(PlayShakeApi.NLedGetDeviceSupports(PlayShakeApi.NLED_SUPPORTS_INFO_ID, ref supports));
			Assert.True(supports.fAdjustOnTime);
			PlayShakeApi.NLED_SETTINGS_INFO blink = new PlayShakeApi.NLED_SETTINGS_INFO();
			blink.LedNum = 1;
			blink.OffOnBlink = (int)PlayShakeApi.LedState.Blink;
			Assert.True(PlayShakeApi.NLedSetDevice(PlayShakeApi.NLED_SETTINGS_INFO_ID, ref blink));
			blink.LedNum = 2;
			Assert.False(PlayShakeApi.NLedSetDevice(PlayShakeApi.NLED_SETTINGS_INFO_ID, ref blink));
		}

		/// <summary>
		/// Makes a failed Debug.Assert in the self test throw, so that it fails this test. Plain
		/// output is dropped.
		/// </summary>
		class FailingListener : TraceListener
		{
			public override void Fail(string message)
			{
				throw new Xunit.Sdk.XunitException("Debug.Assert failed " + message);
			}

			public override void Fail(string message, string detail)
			{
				Fail(message + " " + detail);
			}

			public override void Write(string message)
			{
			}

			public override void WriteLine(string message)
			{
			}
		}

		[Fact]
		public void RegexSelfTestPasses()
		{
			// Trace.Listeners is shared by the whole process, so the listeners are swapped for the
			// run and restored in finally.
			TraceListener[] listeners = Trace.Listeners.Cast<TraceListener>().ToArray();
			Trace.Listeners.Clear();
			Trace.Listeners.Add(new FailingListener());
			try
			{
				shnotify_regex_test.TestALL();
			}
			finally
			{
				Trace.Listeners.Clear();
				Trace.Listeners.AddRange(listeners);
			}
		}

		[Fact]
		public void ConvertToHtmlEncodesOnce()
		{
			// Shows each rule applied once: < becomes &lt;, the address becomes a link showing
			// itself, and the newline becomes <br>, all inside html and body.
			Assert.Equal("<html><body>x &lt; y &nbsp; <a href=\"www.sina.com\">www.sina.com</a> <br> z</body></html>",
				shnotify_regex.ConvertToHtml("x<y www.sina.com\nz"));
		}

		[Fact]
		public void HelperReadsTheDeviceFacts()
		{
			// the test run's facts: PocketPC, the emulator's OEM string, 2052, 192 DPI
			Assert.True(helper.IsPPC);
			Assert.True(helper.IsEmulator);
			Assert.True(helper.IsCHS);
			Assert.True(helper.IsVGA);
			// At the run's 192 DPI, Scale doubles its input, so 10 becomes 20.
			Assert.Equal(28, helper.DefaultFontHeight);
			Assert.Equal(20, helper.Scale(10));
		}
	}
}
