/*
 * Checks the declarations that reach the device by making one call and reading its effect back
 * with another. Each test also checks the failure returns on closed, missing, repeated or too
 * small input. Tests run one at a time, so state such as the MAPI store, the notification, the
 * mutex names and the DEVICE_FACTS variable set by Facts is never shared between two running
 * tests. Each instance has its own temporary folder and a Recorder window for the APIs that need a
 * target window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Imps.Client.Mobile.Api.Com;
using Imps.Client.Mobile.Api.Mapi;
using Imps.Client.Mobile.Api.MapiRule;
using Imps.Client.Mobile.Api.Oem;
using Imps.Client.Mobile.Api.Other;
using Imps.Client.Mobile.Api.Poom;
using Imps.Client.Mobile.Api.Power;
using Imps.Client.Mobile.Api.Proc;
using Imps.Client.Mobile.Api.reg;
using Imps.Client.Mobile.Api.shnotify;
using Imps.Client.Mobile.Api.Sms;
using Imps.Client.Mobile.Api.Today;
using Imps.Client.Mobile.Api.Win32Struct;
using Imps.Client.Mobile.FetionApiCSharpWrap.Camera;
using Xunit;

namespace Imps.Client.Mobile.Api.Tests
{
	/// <summary>
	/// The declarations that only reach the device: what one call does, another reads back.
	/// </summary>
	public class DeviceTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets a fresh folder, and Dispose
		/// deletes it together with its contents.
		/// </summary>
		readonly string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		readonly Recorder m_window = new Recorder();

		public DeviceTests()
		{
			Directory.CreateDirectory(m_dir);
		}

		public void Dispose()
		{
			Directory.Delete(m_dir, true);
		}

		[Fact]
		public void SendsSmsOnlyToANumber()
		{
			Assert.True(SmsApi.SendSms("10086", "hello"));
			Assert.True(SmsApi.SendSmsUnicode("10086", "你好"));
			// An empty number is the one case refused, while both the ANSI and the Unicode paths
			// accept a real number.
			Assert.False(SmsApi.SendSms("", "hello"));
		}

		[Fact]
		public void InboxKeepsMessagesUntilDeleted()
		{
			// The inbox is usable only between OpenFetionMAPI and CloseFetionMAPI, so creating a
			// message before the open fails.
			Assert.False(MapiApi.CreateSMS("10086", "closed", "", 0));
			Assert.True(MapiApi.OpenFetionMAPI(IntPtr.Zero));
			try
			{
				// Clears whatever earlier runs left, so the counts below start from zero.
				Assert.True(MapiApi.DeleteAllSMS());
				Assert.True(MapiApi.CreateSMS("13800138000", "hello there", "Zhang", 0));
				Assert.True(MapiApi.CreateSMS("10086", "bill", "", 0));
				Assert.Equal(2, MapiApi.GetInboxCount());
				// Index 0 is the first message created, the one from 13800138000, as GetSMSInfo
				// shows below.
				IntPtr sms = MapiApi.GetSMSHandle(0);
				Assert.True(MapiApi.SetSMSReadFlag(sms, true));
				// The number buffer has a capacity of 6, so 13800138000 comes back cut to 5
				// characters, "13800", one short of the capacity.
				StringBuilder number = new StringBuilder(6), subject = new StringBuilder(64), time = new StringBuilder(32), sender = new StringBuilder(16);
				int flags = 0;
				Assert.True(MapiApi.GetSMSInfo(sms, number, number.Capacity, subject, subject.Capacity, time, time.Capacity, sender, sender.Capacity, ref flags));
				Assert.Equal(new[] { "13800", "hello there", "Zhang" }, new[] { number.ToString(), subject.ToString(), sender.ToString() });
				// The time string must parse and fall within the last minute, so it is the time
				// the message was created.
				Assert.InRange(DateTime.Parse(time.ToString()), DateTime.Now.AddMinutes(-1), DateTime.Now);
				Assert.Equal(1, flags);

				byte[] id = new byte[8];
				int length = 4;
				// Room for 4 bytes is too little. The same call then succeeds with the length the
				// failed call left, and that length is passed on with the id.
				Assert.False(MapiApi.GetSMSID(sms, id, ref length));
				Assert.True(MapiApi.GetSMSID(sms, id, ref length));
				Assert.True(MapiApi.ReleaseSMSHandle(sms));
				// The id finds the message again after its handle has been released.
				sms = MapiApi.GetSMSHandle_ByID(id, length);
				Assert.True(MapiApi.DeleteSMS(sms));
				Assert.Equal(1, MapiApi.GetInboxCount());
				// After the delete, the same id yields no handle and the stale handle refuses
				// changes.
				Assert.Equal(IntPtr.Zero, MapiApi.GetSMSHandle_ByID(id, length));
				Assert.False(MapiApi.SetSMSReadFlag(sms, false));
				Assert.True(MapiApi.DeleteAllSMS());
				Assert.Equal(0, MapiApi.GetInboxCount());
			}
			finally
			{
				// Closing in finally keeps a failed assert from leaving the store open for the
				// next test.
				MapiApi.CloseFetionMAPI();
			}
		}

		[Fact]
		public void SmsRuleRunsFromEnableToDisable()
		{
			// Restart has nothing to act on before RegisterFetionMapiRule.
			Assert.False(MapiRuleApi.RestartFetionMapiRule());
			Assert.True(MapiRuleApi.RegisterFetionMapiRule());
			// A zero window is refused, while the Ex form with the recorder's window starts the
			// rule.
			Assert.False(MapiRuleApi.EnableFetionMapiRule(IntPtr.Zero));
			Assert.True(MapiRuleApi.EnableFetionMapiRuleEx(m_window.Hwnd, true, false, true, false, true, "12520"));
			Assert.True(MapiRuleApi.IsFetionMapiRuleRunning());
			Assert.True(MapiRuleApi.DisableFetionMapiRule());
			Assert.False(MapiRuleApi.IsFetionMapiRuleRunning());
			// Disable reports success only when it stops a running rule, so a second disable
			// fails.
			Assert.False(MapiRuleApi.DisableFetionMapiRule());
			// Once the rule is registered, restart succeeds even while the rule is stopped.
			Assert.True(MapiRuleApi.RestartFetionMapiRule());
			Assert.True(MapiRuleApi.EnableFetionMapiRule(m_window.Hwnd));
			Assert.True(MapiRuleApi.DisableFetionMapiRule());
		}

		[Fact]
		public void NotificationKeyIsThatOfTheOneShown()
		{
			StringBuilder key = new StringBuilder(32);
			// SetDefaultNotify fails both before InitNotify and after DestroyNotify.
			Assert.False(ShNotifyApi.SetDefaultNotify());
			Assert.True(ShNotifyApi.InitNotify(m_window.Hwnd));
			// The key given here is what GetNotifyKey returns while this single notification is
			// shown.
			Assert.True(ShNotifyApi.SetSingleNotify("10086", "Zhang", "hi", "key-1", "\\photo.png"));
			Assert.True(ShNotifyApi.GetNotifyKey(key, key.Capacity));
			Assert.Equal("key-1", key.ToString());
			// A multi notification needs a count above zero.
			Assert.False(ShNotifyApi.SetMultiNotify(0));
			Assert.True(ShNotifyApi.SetMultiNotify(3));
			// The multi notification replaced the single one, so no key is left to read.
			Assert.False(ShNotifyApi.GetNotifyKey(key, key.Capacity));
			// ClearNotify succeeds only while something is shown.
			Assert.True(ShNotifyApi.ClearNotify());
			Assert.False(ShNotifyApi.ClearNotify());
			Assert.True(ShNotifyApi.SetDefaultNotify());
			Assert.True(ShNotifyApi.DestroyNotify());
			Assert.False(ShNotifyApi.SetDefaultNotify());
		}

		[Fact]
		public void SimPhonebookWritesReadsAndDeletes()
		{
			IntPtr sim = IntPtr.Zero;
			// Every Sim call here returns 0 on success and any other value on failure.
			Assert.Equal(0, (int)SimApi.SimInitialize(0, 0, 0, ref sim));
			SimApi.SimCaps caps = new SimApi.SimCaps();
			// GetDevCaps fails until cbSize holds the structure's size.
			Assert.NotEqual(0, (int)SimApi.SimGetDevCaps(sim, SimApi.SIM_CAPSTYPE_ALL, ref caps));
			caps.cbSize = (uint)Marshal.SizeOf(caps);
			Assert.Equal(0, (int)SimApi.SimGetDevCaps(sim, SimApi.SIM_CAPSTYPE_ALL, ref caps));
			int used = 0, total = 0;
			Assert.Equal(0, (int)SimApi.SimGetPhonebookStatus(sim, SimApi.SIM_PBSTORAGE_SIM, ref used, ref total));
			// The SIM storage total equals the highest index in the capabilities.
			Assert.Equal((int)caps.dwMaxPBIndex, total);

			Assert.Equal(0, (int)SimApi.SimWritePhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 7, 0xF, "13800138000",
				SimApi.SIM_ADDRTYPE_NATIONAL, SimApi.SIM_NUMPLAN_TELEPHONE, "张三"));
			// Text one character longer than dwMaxPBETextLength is refused, and the used count
			// below shows that nothing was stored at index 8.
			Assert.NotEqual(0, (int)SimApi.SimWritePhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 8, 0xF, "1",
				SimApi.SIM_ADDRTYPE_NATIONAL, SimApi.SIM_NUMPLAN_TELEPHONE, new string('x', (int)caps.dwMaxPBETextLength + 1)));
			int after = 0, parameters = 0, type = 0, plan = 0;
			SimApi.SimGetPhonebookStatus(sim, SimApi.SIM_PBSTORAGE_SIM, ref after, ref total);
			// Only the one successful write raised the used count.
			Assert.Equal(used + 1, after);
			StringBuilder address = new StringBuilder(64), text = new StringBuilder(64);
			Assert.Equal(0, (int)SimApi.SimReadPhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 7, ref parameters, address, address.Capacity, ref type, ref plan, text, text.Capacity));
			Assert.Equal(new[] { "13800138000", "张三" }, new[] { address.ToString(), text.ToString() });
			Assert.Equal(new[] { 0xF, SimApi.SIM_ADDRTYPE_NATIONAL, SimApi.SIM_NUMPLAN_TELEPHONE }, new[] { parameters, type, plan });

			Assert.Equal(0, (int)SimApi.SimDeletePhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 7));
			// Reading a deleted entry fails, and deleting it again fails with the same code.
			int notFound = (int)SimApi.SimReadPhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 7, ref parameters, address, address.Capacity, ref type, ref plan, text, text.Capacity);
			Assert.NotEqual(0, notFound);
			Assert.Equal(notFound, (int)SimApi.SimDeletePhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 7));
			// After SimDeinitialize the handle is dead: later calls on it fail, a second
			// deinitialize included.
			Assert.Equal(0, (int)SimApi.SimDeinitialize(sim));
			Assert.NotEqual(0, (int)SimApi.SimDeletePhonebookEntry(sim, SimApi.SIM_PBSTORAGE_SIM, 7));
			Assert.NotEqual(0, (int)SimApi.SimDeinitialize(sim));
		}

		/// <summary>
		/// Whether what another process does comes true within three seconds.
		/// </summary>
		static bool Within(Func<bool> done)
		{
			Stopwatch watch = Stopwatch.StartNew();
			// Polls every 20 ms for up to 3000 ms. The final check runs after the loop, so a
			// condition met right at the deadline still counts.
			while (!done() && watch.ElapsedMilliseconds < 3000)
				System.Threading.Thread.Sleep(20);
			return done();
		}

		[Fact]
		public void ProcessesAndFilesOfThisMachine()
		{
			// A copy of /bin/sleep under a name of up to five digits from the tick count, so
			// FindProcess does not match an unrelated process.
			string nap = Path.Combine(m_dir, "nap" + Environment.TickCount % 100000);
			File.Copy("/bin/sleep", nap);
			Assert.True(ProcApi.StartProcess(nap, "30"));
			Assert.True(Within(() => ProcApi.FindProcess(Path.GetFileName(nap)) != 0));
			// KillProcess takes the name with .exe added, while FindProcess takes the bare file
			// name, and both reach the same process.
			Assert.True(ProcApi.KillProcess(Path.GetFileName(nap) + ".exe"));
			// The process's end is awaited by polling rather than assumed to happen as soon as
			// KillProcess returns.
			Assert.True(Within(() => ProcApi.FindProcess(Path.GetFileName(nap)) == 0));
			Assert.False(ProcApi.StartProcess(Path.Combine(m_dir, "missing")));

			string marker = Path.Combine(m_dir, "marker");
			// StartAndWaitProcess returns only after touch exits, so the marker is there at once.
			Assert.True(ProcApi.StartAndWaitProcess("touch", marker));
			Assert.True(File.Exists(marker));
			// ShellOpenFile succeeds for an existing file and fails for a missing one.
			Assert.True(ProcApi.ShellOpenFile(marker));
			Assert.False(ProcApi.ShellOpenFile(marker + ".missing"));
			Assert.False(ProcApi.KillProcessByWindowName(null, "no such window"));
		}

		[Fact]
		public void PowerControlIsOnFromEnableToDisable()
		{
			// Enable and disable each succeed only when they change the state.
			Assert.True(PowerApi.EnablePowerControl());
			Assert.False(PowerApi.EnablePowerControl());
			Assert.True(PowerApi.DisablePowerControl());
			Assert.False(PowerApi.DisablePowerControl());
		}

		[Fact]
		public void RegistersTheClientAndTheTodayItem()
		{
			// RegisterFetion returns 0 for a missing folder or a second argument of 0, and 1 for
			// an existing folder with 3.
			Assert.Equal(0, RegApi.RegisterFetion(Path.Combine(m_dir, "missing"), 3, "12520"));
			Assert.Equal(0, RegApi.RegisterFetion(m_dir, 0, "12520"));
			Assert.Equal(1, RegApi.RegisterFetion(m_dir, 3, "12520"));
			// Unregister returns 1 only when there was something registered.
			Assert.Equal(1, RegApi.UnregisterFetion());
			Assert.Equal(0, RegApi.UnregisterFetion());

			Assert.Equal(1, RegApi.RegisterToday("\\Windows\\Today.dll"));
			Assert.Equal(1, RegApi.UnregisterToday());
			Assert.Equal(0, RegApi.UnregisterToday());

			// The result is ignored because this only makes sure the Today item starts disabled,
			// whatever an earlier test left behind.
			RegApi.EnableToday(false);
			// StartToday returns 0 while the item is disabled. EnableToday(true) starts it, so
			// StopToday then finds it running and the HorT window is gone afterwards.
			Assert.Equal(0, TodayApi.StartToday());
			Assert.Equal(1, RegApi.EnableToday(true));
			Assert.Equal(1, TodayApi.StopToday());
			Assert.Equal(IntPtr.Zero, Win32Api.FindWindow("HorT", null));
			// A start succeeds once, and a second start while running returns 0.
			Assert.Equal(1, TodayApi.StartToday());
			Assert.Equal(0, TodayApi.StartToday());
			Assert.Equal(1, RegApi.EnableToday(false));
		}

		[Fact]
		public void RegistersOnlyAComDllThatExists()
		{
			string dll = Path.Combine(m_dir, "plugin.dll");
			// Registering a missing file returns the negative code asserted here, not 0 or 1.
			Assert.Equal(unchecked((int)0x80070002), ComApi.RegisterComDll(dll));
			File.WriteAllText(dll, "");
			// Unregister returns 1 for a file that is not registered and 0 after a successful
			// register, so 0 means success for these calls.
			Assert.Equal(1, ComApi.UnregisterComDll(dll));
			Assert.Equal(0, ComApi.RegisterComDll(dll));
			Assert.Equal(0, ComApi.UnregisterComDll(dll));
			Assert.Equal(1, ComApi.UnregisterComDll(dll));
		}

		/// <summary>
		/// The layout handed to SHCameraCapture as a raw pointer, with Unicode strings and szFile
		/// held inline as 260 characters so that the call can write the chosen name into the block.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct SHCAMERACAPTURE
		{
			public int cbSize;
			public IntPtr hwndOwner;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szFile;
			public string pszInitialDir, pszDefaultFileName, pszTitle;
			public int StillQuality, VideoTypes, nResolutionWidth, nResolutionHeight, nVideoTimeLimit, Mode;
		}

		[Fact]
		public void CameraTakesAPhoto()
		{
			// GetPhoto refuses an empty number.
			Assert.True(LenovoEt880Api.GetPhoto("10086"));
			Assert.False(LenovoEt880Api.GetPhoto(""));

			SHCAMERACAPTURE capture = new SHCAMERACAPTURE();
			capture.cbSize = Marshal.SizeOf(capture);
			capture.pszInitialDir = m_dir;
			capture.pszDefaultFileName = "photo.bmp";
			capture.nResolutionWidth = 4;
			capture.nResolutionHeight = 2;
			// The structure goes into unmanaged memory so that the call can write szFile back,
			// which PtrToStructure then reads.
			IntPtr p = Marshal.AllocHGlobal(capture.cbSize);
			Marshal.StructureToPtr(capture, p, false);
			Assert.Equal(0u, Win32Api.SHCameraCapture(p));
			capture = (SHCAMERACAPTURE)Marshal.PtrToStructure(p, typeof(SHCAMERACAPTURE));
			Assert.EndsWith("photo.bmp", capture.szFile);
			// The expected size is 54 + 2 × 12 = 78 bytes, and the factor 2 matches the
			// nResolutionHeight of 2 set above.
			Assert.Equal(54 + 2 * 12, new FileInfo(Path.Combine(m_dir, "photo.bmp")).Length);
			// cbSize is the first field, so zeroing it makes the same call fail, showing that the
			// size is checked.
			Marshal.WriteInt32(p, 0);
			Assert.NotEqual(0u, Win32Api.SHCameraCapture(p));
			Marshal.FreeHGlobal(p);
		}

		[Fact]
		public void ImsiIsThatOfTheActiveCard()
		{
			StringBuilder imsi = new StringBuilder(32);
			// With two cards given, N99 opens and GetIMSI reports the value given for sim2,
			// 460008.
			using (new Facts("sim1=460009,0,0", "sim2=460008,0,1"))
			{
				Assert.True(N99Api.OemN99_Open());
				N99Api.OemN99_Close();
				OtherApi.GetIMSI(imsi);
				Assert.Equal("460008", imsi.ToString());
			}
			// Without dual SIM, the N99 open fails and GetIMSI falls back to the plain imsi fact.
			using (new Facts("dualsim=no", "imsi=460007"))
			{
				Assert.False(N99Api.OemN99_Open());
				OtherApi.GetIMSI(imsi);
				Assert.Equal("460007", imsi.ToString());
			}
		}

		[Fact]
		public void MessagesGoToDeviceWindows()
		{
			// The recorder already holds wParam 7 when PostMessage returns, so delivery here
			// completes within the call.
			Assert.Equal(1, Win32Api.PostMessage(m_window.Hwnd, TodayApi.WM_USER, 7, 9));
			Assert.Equal((IntPtr)7, m_window.Messages[0].WParam);
			// A handle that is not a window makes the post fail with 0 and sets the last error
			// read next.
			Assert.Equal(0, Win32Api.PostMessage((IntPtr)1, TodayApi.WM_USER, 0, 0));
			Assert.Equal(1400, Win32Api.GetLastError());
			// ShowWindow returns the earlier visibility: 0 when the hidden window is shown, then 1
			// when it is hidden again.
			Assert.Equal(0, Win32Api.ShowWindow(m_window.Hwnd, 5));
			Assert.Equal(1, Win32Api.ShowWindow(m_window.Hwnd, 0));
			// The desktop window can also be found by its class name.
			Assert.Equal((IntPtr)Win32Api.GetDesktopWindow(), Win32Api.FindWindow("DesktopExplorerWindow", null));
		}

		[Fact]
		public void InputGoesToTheFocusWindow()
		{
			// Keyboard input goes to the focus window, so focus is set first.
			Win32Api.SetFocus(m_window.Hwnd);
			Assert.Equal(m_window.Hwnd, Win32Api.GetFocus());
			Win32Api.keybd_event(0x41, 0, 0, 0);
			Win32Api.keybd_event(0x41, 0, 2, 0);
			SHRGINFO gesture = new SHRGINFO();
			gesture.cbSize = Marshal.SizeOf(gesture);
			gesture.hwndClient = m_window.Hwnd;
			// The press captures the mouse to the window, and SHRecognizeGesture returns 1000 only
			// while the press is held.
			Win32Api.mouse_event(2, 10, 20, 0, 0);
			Assert.Equal(m_window.Hwnd, Win32Api.GetCapture());
			Assert.Equal(1000, Win32Api.SHRecognizeGesture(gesture));
			// After the release nothing holds the capture, and the gesture check returns 0.
			Win32Api.mouse_event(4, 10, 20, 0, 0);
			Assert.Equal(IntPtr.Zero, Win32Api.GetCapture());
			Assert.Equal(0, Win32Api.SHRecognizeGesture(gesture));
			// The two key events and the two mouse events arrive in the order they were sent.
			Assert.Equal(new[] { 0x100, 0x101, 0x201, 0x202 }, m_window.Messages.ConvertAll(m => m.Msg));
			Assert.Equal((IntPtr)0x41, m_window.Messages[0].WParam);
			// The point is packed with y in the high 16 bits and x in the low 16: 20 << 16 | 10 =
			// 1310730.
			Assert.Equal((IntPtr)(20 << 16 | 10), m_window.Messages[2].LParam);
			// SetFocus returns the window that held the focus before the call.
			Assert.Equal(m_window.Hwnd, Win32Api.SetFocus(IntPtr.Zero));
		}

		[Fact]
		public void NamedMutexIsMadeOnce()
		{
			// The first create of the name leaves error 0. A second create of the same name
			// returns the same handle and sets error 183.
			IntPtr mutex = Win32Api.CreateMutex(IntPtr.Zero, 1, "single instance");
			Assert.Equal(0, Win32Api.GetLastError());
			Assert.Equal(mutex, Win32Api.CreateMutex(IntPtr.Zero, 0, "single instance"));
			Assert.Equal(183, Win32Api.GetLastError());
			// Only one release succeeds. The second release sets error 288, read here through
			// SimApi.GetLastError, so both GetLastError declarations see the same value.
			Assert.Equal(1, Win32Api.ReleaseMutex(mutex));
			Assert.Equal(0, Win32Api.ReleaseMutex(mutex));
			Assert.Equal(288, SimApi.GetLastError());
			// A handle that is already closed cannot be closed again.
			Assert.Equal(1, Win32Api.CloseHandle(mutex));
			Assert.Equal(0, Win32Api.CloseHandle(mutex));
		}

		[Fact]
		public void ProcessesStartAndEnd()
		{
			string marker = Path.Combine(m_dir, "made");
			// CreateProcess returns 1 without waiting for touch, so the marker is checked last, by
			// polling.
			Assert.Equal(1, Win32Api.CreateProcess("touch", marker, 0, 0, 0, 0, 0, 0, 0, 0));
			Process child = Process.Start("sleep", "30");
			// OpenProcess takes a real process id of this machine, while an id of -1 gives a zero
			// handle.
			IntPtr process = Win32Api.OpenProcess(0, 0, child.Id);
			Assert.Equal(1, Win32Api.TerminateProcess(process, 1));
			// The 30-second sleep can end within 3 seconds only because TerminateProcess ended it.
			Assert.True(child.WaitForExit(3000));
			Assert.Equal(1, Win32Api.CloseHandle(process));
			Assert.Equal(IntPtr.Zero, Win32Api.OpenProcess(0, 0, -1));
			Assert.True(Within(() => File.Exists(marker)));
		}

		[Fact]
		public void DeviceMemoryGrowsAndIsFreed()
		{
			IntPtr memory = Win32Api.LocalAlloc(0x40, 16);
			// The block must lie in the positive int range, because callers pass device pointers
			// as int.
			Assert.InRange(memory.ToInt64(), 1, int.MaxValue);
			Marshal.WriteInt32(memory, 12, 0x1234);
			// Growing the block without flag 2 fails. With flag 2 the block may move, keeps the
			// value at offset 12 and reads 0 at offset 60.
			Assert.Equal(IntPtr.Zero, Win32Api.LocalReAlloc(memory, 64, 0));
			IntPtr grown = Win32Api.LocalReAlloc(memory, 64, 2);
			Assert.Equal(0x1234, Marshal.ReadInt32(grown, 12));
			Assert.Equal(0, Marshal.ReadInt32(grown, 60));
			// LocalFree returns 0 on success and nonzero for a block that is already freed.
			Assert.Equal(0, Win32Api.LocalFree(grown));
			Assert.NotEqual(0, Win32Api.LocalFree(grown));
		}

		[Fact]
		public void FileAttributesAndDiskSpace()
		{
			string file = Path.Combine(m_dir, "file");
			File.WriteAllText(file, "");
			// A new file reads 0x20, and setting 0x21 and then 0x20 reads back each value as
			// given.
			Assert.Equal(0x20, Win32Api.GetFileAttributes(file));
			Assert.Equal(1, Win32Api.SetFileAttributes(file, 0x21));
			Assert.Equal(0x21, Win32Api.GetFileAttributes(file));
			Assert.Equal(1, Win32Api.SetFileAttributes(file, 0x20));
			Assert.Equal(0x20, Win32Api.GetFileAttributes(file));
			// A missing path reads -1, and a folder reads 0x10.
			Assert.Equal(-1, Win32Api.GetFileAttributes(file + ".missing"));
			Assert.Equal(0x10, Win32Api.GetFileAttributes(m_dir));

			long available = 0, total = 0, free = 0;
			Assert.Equal(1, Win32Api.GetDiskFreeSpaceEx(m_dir, ref available, ref total, ref free));
			// The free bytes lie between the bytes available to the caller and the total.
			Assert.InRange(free, available, total);
			int sectors = 0, bytes = 0, freeClusters = 0, clusters = 0;
			Assert.Equal(1, Win32Api.GetDiskFreeSpace(m_dir, ref sectors, ref bytes, ref freeClusters, ref clusters));
			Assert.InRange(freeClusters, 0, clusters);
			// A missing path makes the query fail with 0.
			Assert.Equal(0, Win32Api.GetDiskFreeSpaceEx(file + ".missing", ref available, ref total, ref free));
		}

		[Fact]
		public void SpecialFoldersAndShortcutsLieUnderTheDeviceRoot()
		{
			// root maps device paths such as \My Documents to folders under m_dir for the duration
			// of this block.
			using (new Facts("root=" + m_dir))
			{
				StringBuilder path = new StringBuilder(260);
				// Folder 5 comes back as a device path and is created on disk under the root,
				// while an unknown id fails.
				Assert.True(Win32Api.SHGetSpecialFolderPath(IntPtr.Zero, path, 5, 1));
				Assert.Equal("\\My Documents", path.ToString());
				Assert.True(Directory.Exists(Path.Combine(m_dir, "My Documents")));
				Assert.False(Win32Api.SHGetSpecialFolderPath(IntPtr.Zero, path, 0x7777, 0));
				Assert.Equal(1, Win32Api.SHCreateShortcut("\\My Documents\\mail.lnk", "\\Windows\\tmail.exe"));
				// The shortcut file holds the target's length, then '#', then the target:
				// \Windows\tmail.exe has 18 characters.
				Assert.Equal("18#\\Windows\\tmail.exe", File.ReadAllText(Path.Combine(m_dir, "My Documents", "mail.lnk")));
			}
		}

		[Fact]
		public void LanguagesAndMetricsFollowTheFacts()
		{
			// the test run's facts: lcid=2052, 192 DPI
			Assert.Equal(2052, Win32Api.GetSystemDefaultLCID());
			Assert.Equal(2052, Win32Api.GetUserDefaultUILanguage());
			Assert.Equal(2052, Win32Api.GetSystemDefaultUILanguage());
			// Metrics 0 and 1 come out as 480 and 640 under the run's facts.
			Assert.Equal(480, Win32Api.GetSystemMetrics(0));
			Assert.Equal(640, Win32Api.GetSystemMetrics(1));
		}
	}
}
