// Stand-in for Microsoft.WindowsCE.Forms of the .NET Compact Framework, which Mono does not have:
// only the MessageWindow and Message members that HortTestForm uses. The window is a real window
// of the device stand-in (stubs/device), so a message sent to Hwnd through the device's
// SendMessage reaches WndProc, and the Result set there goes back to the sender.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		public IntPtr HWnd;
		public int Msg;
		public IntPtr WParam;
		public IntPtr LParam;
		public IntPtr Result;
	}

	public class MessageWindow : IDisposable
	{
		delegate IntPtr WndProcCallback(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		[StructLayout(LayoutKind.Sequential)]
		class WNDCLASS
		{
			public int style;
			public WndProcCallback lpfnWndProc;
			public int cbClsExtra;
			public int cbWndExtra;
			public IntPtr hInstance;
			public IntPtr hIcon;
			public IntPtr hCursor;
			public IntPtr hbrBackground;
			public string lpszMenuName;
			public string lpszClassName;
		}

		[DllImport("coredll.dll")]
		static extern int RegisterClassW(WNDCLASS lpWndClass);

		[DllImport("coredll.dll")]
		static extern IntPtr CreateWindowExW(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle,
			int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

		[DllImport("coredll.dll")]
		static extern int DestroyWindow(IntPtr hWnd);

		const string ClassName = "MessageWindow";
		// One window procedure for the class; the table keeps each window, and so its form, alive
		// until it is disposed.
		static readonly WndProcCallback s_wndProc = Dispatch;
		static readonly Dictionary<IntPtr, MessageWindow> s_windows = new Dictionary<IntPtr, MessageWindow>();
		readonly IntPtr m_hwnd;

		static MessageWindow()
		{
			WNDCLASS wc = new WNDCLASS();
			wc.lpfnWndProc = s_wndProc;
			wc.lpszClassName = ClassName;
			RegisterClassW(wc);
		}

		public MessageWindow()
		{
			m_hwnd = CreateWindowExW(0, ClassName, "", 0, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
			s_windows[m_hwnd] = this;
		}

		public IntPtr Hwnd
		{
			get { return m_hwnd; }
		}

		public void Dispose()
		{
			s_windows.Remove(m_hwnd);
			DestroyWindow(m_hwnd);
		}

		protected virtual void WndProc(ref Message m)
		{
		}

		static IntPtr Dispatch(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			MessageWindow window;
			if (!s_windows.TryGetValue(hWnd, out window))
				return IntPtr.Zero;
			Message m = new Message();
			m.HWnd = hWnd;
			m.Msg = msg;
			m.WParam = wParam;
			m.LParam = lParam;
			window.WndProc(ref m);
			return m.Result;
		}
	}
}
