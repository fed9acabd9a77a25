/*
 * Drives HortTestForm through its menu and through messages sent to its message window. A Recorder
 * takes the place of the Today plug-in window, and the tests check what the form sends to it, the
 * form's label and the plug-in handle the form holds. Each test gets a new form, and Dispose turns
 * the Today item off before disposing the form, so no HorT window outlasts the test.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Imps.Client.Mobile.Api.Com;
using Imps.Client.Mobile.Api.Today;
using Imps.Client.Mobile.Api.Win32Struct;
using Xunit;

namespace Imps.Client.Mobile.Api.Tests
{
	/// <summary>
	/// HortTestForm, through its menu and its message window.
	/// </summary>
	public class FormTests : IDisposable
	{
		readonly HortTestForm m_form = new HortTestForm();
		readonly Recorder m_plugin = new Recorder();

		public void Dispose()
		{
			TodayApi.EnableToday(false);
			m_form.Dispose();
		}

		/// <summary>
		/// Walks the menu by index: Item(1, 2, 0) is the first entry of the third submenu of the
		/// second top-level item.
		/// </summary>
		MenuItem Item(params int[] path)
		{
			Menu menu = m_form.Menu;
			foreach (int i in path)
				menu = menu.MenuItems[i];
			return (MenuItem)menu;
		}

		string Label
		{
			// The label is the form's first control.
			get { return m_form.Controls[0].Text; }
		}

		int Send(int msg, IntPtr wParam, IntPtr lParam)
		{
			// The send is synchronous, so its reply is the Result that the form's WndProc set.
			return Win32Api.SendMessage(m_form.m_MessageWindow.Hwnd, msg, (int)wParam, (int)lParam);
		}

		/// <summary>
		/// The recorder starts as the plug-in; what the form sends it at that start is dropped.
		/// </summary>
		void StartRecorder()
		{
			// With the recorder's handle in wParam, the form takes the recorder as its plug-in.
			// Messages is then cleared so that tests see only what follows.
			Send(TodayApi.FWM_HORT_START, m_plugin.Hwnd, IntPtr.Zero);
			m_plugin.Messages.Clear();
		}

		int[] Received()
		{
			return m_plugin.Messages.Select(m => m.Msg).ToArray();
		}

		[Fact]
		public void StartFindsTheRunningPlugin()
		{
			TodayApi.EnableToday(true);
			using (HortTestForm form = new HortTestForm())
			{
				Assert.Equal(new[] { "Exit", "Menu" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				Assert.NotEqual(IntPtr.Zero, form.m_MessageWindow.Hwnd);
				// Today was enabled before the form was built, so the constructor finds the
				// running HorT window. Disabling Today then clears that handle and sets the label.
				Assert.Equal(Win32Api.FindWindow("HorT", null), form.m_hWndHorT);
				TodayApi.EnableToday(false);
				Assert.Equal(IntPtr.Zero, form.m_hWndHorT);
				Assert.Equal("today end!", form.Controls[0].Text);
			}
		}

		[Fact]
		public void ExitClosesAndEndsTheClient()
		{
			m_form.Show();
			StartRecorder();
			// Exit sends CLEAR and then FETION_END to the plug-in and disposes the form, after
			// which the alive query answers 0.
			Item(0).PerformClick();
			Assert.True(m_form.IsDisposed);
			Assert.Equal(new[] { TodayApi.FWM_HORT_CLEAR, TodayApi.FWM_FETION_END }, Received());
			Assert.Equal(0, Send(TodayApi.FWM_HORT_IS_FETION_ALIVE, IntPtr.Zero, IntPtr.Zero));
		}

		[Fact]
		public void TestSortSendsFiveItemsAndHides()
		{
			m_form.Show();
			StartRecorder();
			Item(1, 0).PerformClick();
			Assert.Equal(new[] { TodayApi.FWM_HORT_BEGIN_UPDATE }.Concat(Enumerable.Repeat(Win32Const.WM_COPYDATA, 5))
				.Concat(new[] { TodayApi.FWM_HORT_END_UPDATE }), Received());
			// BEGIN_UPDATE carries the update reason in wParam, and each WM_COPYDATA carries the
			// form's window as its sender.
			Assert.Equal((IntPtr)(int)TodayApi.enumUpdateReason.UR_NEW_MESSAGE, m_plugin.Messages[0].WParam);
			Assert.Equal(m_form.m_MessageWindow.Hwnd, m_plugin.Messages[1].WParam);
			// Each WM_COPYDATA text is a list of NUL-separated fields: field 2 holds the order
			// label, and fields 1, 3 and 5 of the first item hold a path, a time and nothing.
			Assert.Equal(new[] { "order 1", "order 2", "order 3", "order 4", "order 5" },
				m_plugin.Texts.Select(t => t.Split('\0')[2]));
			string[] first = m_plugin.Texts[0].Split('\0');
			Assert.Equal(new[] { "\\0.png", "time 3", "" }, new[] { first[1], first[3], first[5] });
			Assert.False(m_form.Visible);
		}

		[Fact]
		public void TestTimerSendsTheWholeListEveryFiveSeconds()
		{
			StartRecorder();
			Item(1, 0).PerformClick();
			string[] sorted = m_plugin.Texts.ToArray();
			m_plugin.Texts.Clear();
			Item(1, 1).PerformClick();
			DateTime end = DateTime.Now.AddSeconds(7);
			// DoEvents lets the form's timer fire. Waiting up to 7 s covers one five-second tick,
			// and the wait ends once six texts have arrived.
			while (DateTime.Now < end && m_plugin.Texts.Count < 6)
				Application.DoEvents();
			Assert.Equal(sorted, m_plugin.Texts.Take(5));
			// The tick resends the five sorted items and then a sixth, whose field 2 ends in 昵称.
			Assert.EndsWith("昵称", m_plugin.Texts[5].Split('\0')[2]);
		}

		[Fact]
		public void TodayMenuEnablesDisablesAndRegisters()
		{
			Item(1, 2, 0).PerformClick();
			IntPtr plugin = Win32Api.FindWindow("HorT", null);
			Assert.NotEqual(IntPtr.Zero, plugin);
			Assert.Equal("today start!" + plugin, Label);
			Assert.Equal(plugin, m_form.m_hWndHorT);
			Item(1, 2, 1).PerformClick();
			Assert.Equal("today end!", Label);
			Assert.Equal(IntPtr.Zero, Win32Api.FindWindow("HorT", null));
			// Removes any leftover registration, so that the results 1 and then 0 below come from
			// the register item alone.
			TodayApi.UnregisterToday();
			Item(1, 2, 2).PerformClick();
			Assert.Equal(1, TodayApi.UnregisterToday());
			Assert.Equal(0, TodayApi.UnregisterToday());
		}

		[Fact]
		public void HomescreenRegisterRegistersThePluginDll()
		{
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(Path.Combine(root, "Windows"));
			File.WriteAllText(Path.Combine(root, "Windows", "FetionToday.dll"), "");
			using (new Facts("root=" + root))
			{
				// The item registers \Windows\FetionToday.dll under the test root: the first
				// unregister gives 0, and a second gives 1 because nothing is left registered.
				Item(1, 3, 0).PerformClick();
				Assert.Equal(0, ComApi.UnregisterComDll("\\Windows\\FetionToday.dll"));
				Assert.Equal(1, ComApi.UnregisterComDll("\\Windows\\FetionToday.dll"));
			}
			Directory.Delete(root, true);
		}

		[Fact]
		public void MessagesFromThePlugin()
		{
			// The form answers the alive query with 1 while it is running.
			Assert.Equal(1, Send(TodayApi.FWM_HORT_IS_FETION_ALIVE, IntPtr.Zero, IntPtr.Zero));

			Send(TodayApi.FWM_HORT_START, m_plugin.Hwnd, IntPtr.Zero);
			Assert.Equal(m_plugin.Hwnd, m_form.m_hWndHorT);
			Assert.Equal(new[] { TodayApi.FWM_HORT_BEGIN_UPDATE, TodayApi.FWM_HORT_END_UPDATE }, Received());

			// WM_COPYDATA in the device's memory, whose pointers fit the int lParam
			string text = "tapped";
			// Builds a COPYDATASTRUCT by hand: cbData sits at IntPtr.Size and lpData at twice
			// that, pointing to the UTF-16 text placed right after. Six characters give a cbData
			// of 12.
			IntPtr data = Win32Api.LocalAlloc(0x40, 3 * IntPtr.Size + 2 * text.Length);
			Marshal.WriteInt32(data, IntPtr.Size, 2 * text.Length);
			Marshal.WriteIntPtr(data, 2 * IntPtr.Size, data + 3 * IntPtr.Size);
			Marshal.Copy(text.ToCharArray(), 0, data + 3 * IntPtr.Size, text.Length);
			// Copy data from a window other than the plug-in leaves the label alone, while from
			// the plug-in it sets the label and shows the form.
			Send(Win32Const.WM_COPYDATA, (IntPtr)Win32Api.GetDesktopWindow(), data);
			Assert.NotEqual(text, Label);
			Send(Win32Const.WM_COPYDATA, m_plugin.Hwnd, data);
			Assert.Equal(text, Label);
			Assert.True(m_form.Visible);
			Win32Api.LocalFree(data);

			Send(TodayApi.FWM_HORT_END, IntPtr.Zero, IntPtr.Zero);
			// After FWM_HORT_END the handle is cleared, so the sort item sends nothing.
			Assert.Equal(IntPtr.Zero, m_form.m_hWndHorT);
			m_plugin.Messages.Clear();
			Item(1, 0).PerformClick();
			Assert.Empty(m_plugin.Messages);
		}
	}
}
