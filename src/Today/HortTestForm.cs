/*
 * Test form that drives a native home-screen module through window messages and copy-data calls. A
 * hidden message window hands each incoming message to the form's WndProc, which records the
 * module's window handle when it starts and clears it when it ends. Menu items and a five-second
 * timer append entries to an in-memory list, and FreshHorT pushes the whole list to the module
 * between begin-update and end-update messages, doing nothing while no handle is held.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using Imps.Client.Mobile.Api.Win32Struct;

namespace Imps.Client.Mobile.Api.Today
{
	public class HortTestForm: System.Windows.Forms.Form
	{


		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MainMenu mainMenu1;
	
		/// <summary>
		/// Handle of the module's window; zero means none is attached, which is what IsHorTOk
		/// tests.
		/// </summary>
		public IntPtr m_hWndHorT; 
		/// <summary>
		/// Entries sent on every refresh; items are only ever appended, never removed.
		/// </summary>
		private System.Collections.ArrayList m_smsList;
		public MyMessageWindow m_MessageWindow;



		public HortTestForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// create a message window to receive copydata message
			// and send copydata message also
			//
			m_MessageWindow = new MyMessageWindow(this);

			// Initialize FetionHorT module
			m_hWndHorT = TodayApi.InitFetionHorT(m_MessageWindow.Hwnd);
			// The start message goes only to a nonzero handle; its wParam carries the message
			// window's handle, the same one later passed as sender in copy-data calls.
			if ( m_hWndHorT != IntPtr.Zero )
				Win32Api.SendMessage(m_hWndHorT,TodayApi.FWM_FETION_START,(int)m_MessageWindow.Hwnd,0);


			m_smsList = new ArrayList(10);
		}

		protected override void Dispose( bool disposing )
		{
			// Finalize FetionHorT module
			TodayApi.ClearFetionHorT(m_hWndHorT);
			// The end message is sent only while a handle is held, and the handle is then zeroed
			// so that later refreshes do nothing.
			if ( m_hWndHorT != IntPtr.Zero )
				Win32Api.SendMessage(m_hWndHorT,TodayApi.FWM_FETION_END,0,0);
			m_hWndHorT = IntPtr.Zero;
			m_MessageWindow.Dispose();

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.timer1 = new System.Windows.Forms.Timer();
			this.label1 = new System.Windows.Forms.Label();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Exit";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuItem3);
			this.menuItem2.MenuItems.Add(this.menuItem4);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.MenuItems.Add(this.menuItem9);
			this.menuItem2.Text = "Menu";
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Test Sort";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "Test Timer";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.MenuItems.Add(this.menuItem6);
			this.menuItem5.MenuItems.Add(this.menuItem7);
			this.menuItem5.MenuItems.Add(this.menuItem8);
			this.menuItem5.Text = "Today";
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "Enable";
			this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
			// 
			// menuItem7
			// 
			this.menuItem7.Text = "Disable";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "Register";
			this.menuItem8.Click += new System.EventHandler(this.menuItem8_Click);
			// 
			// timer1
			// 
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(25, 27);
			this.label1.Size = new System.Drawing.Size(185, 20);
			this.label1.Text = "label1";
			// 
			// menuItem9
			// 
			this.menuItem9.MenuItems.Add(this.menuItem10);
			this.menuItem9.Text = "Homescreen";
			// 
			// menuItem10
			// 
			this.menuItem10.Text = "Register";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// HortTestForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.Text = "HortTestForm";

		}
		#endregion

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		public class SMS_HorT
		{
			public string		m_strKey;
			public string		m_strImageFile;
			public string		m_strSender;
			public string		m_strSM;
			public DateTime		m_time;

			public SMS_HorT(string strKey,string strImageFile,string strSender,string strSM,DateTime dt)
			{
				m_strKey = strKey;
				m_strImageFile = strImageFile;
				m_strSender = strSender;
				m_strSM = strSM;
				m_time	= dt;
			}

			/// <summary>
			/// Joins key, image path, sender, text and time, each followed by a '\0', with the time
			/// written as its decimal FILETIME value; for key "k", image "i", sender "s" and text
			/// "m" this gives "k\0i\0s\0m\0&lt;filetime&gt;\0", and that Length, all five
			/// terminators included, is what FreshHorT passes as the string length.
			/// </summary>
			public StringBuilder MakeStringBuilder()
			{
				StringBuilder b = new StringBuilder();
				b.Append(m_strKey);
				b.Append('\0');
				b.Append(m_strImageFile);
				b.Append('\0');
				b.Append(m_strSender);
				b.Append('\0');
				b.Append(m_strSM);
				b.Append('\0');
				b.Append( m_time.ToFileTime().ToString() );
				b.Append('\0');

				return b;
			}
		}

		/// <summary>
		/// Hidden message window that offers every message to the form's WndProc first, and falls
		/// back to the default handling only when that returns false.
		/// </summary>
		public class MyMessageWindow: Microsoft.WindowsCE.Forms.MessageWindow
		{
			private HortTestForm m_form;
			
			public MyMessageWindow(HortTestForm form)
			{
				m_form = form;
			}

			protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
			{
				if ( m_form.WndProc(ref m) )
					return;

				base.WndProc (ref m);
			}
		}


		/// <summary>
		/// Appends five entries with time offsets 0, +4, -5, +8 and -9 minutes, so the "time N"
		/// text is each entry's rank by time and a list sorted by time reads order 5, 3, 1, 2, 4.
		/// All five share one key, and the form hides afterwards until copy data arrives.
		/// </summary>
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			string strPicPath = "\\0.png";
			string strTime = System.DateTime.Now.ToString();
			DateTime dt = System.DateTime.Now;
			
			SMS_HorT sm1 = new SMS_HorT(strTime,strPicPath,"order 1","time 3",dt);
			this.m_smsList.Insert(m_smsList.Count,sm1);
			SMS_HorT sm2 = new SMS_HorT(strTime,strPicPath,"order 2","time 4",dt.AddMinutes(4) );
			this.m_smsList.Insert(m_smsList.Count,sm2);
			SMS_HorT sm3 = new SMS_HorT(strTime,strPicPath,"order 3","time 2",dt.AddMinutes(-5) );
			this.m_smsList.Insert(m_smsList.Count,sm3);
			SMS_HorT sm4 = new SMS_HorT(strTime,strPicPath,"order 4","time 5",dt.AddMinutes(8) );
			this.m_smsList.Insert(m_smsList.Count,sm4);
			SMS_HorT sm5 = new SMS_HorT(strTime,strPicPath,"order 5","time 1",dt.AddMinutes(-9) );
			this.m_smsList.Insert(m_smsList.Count,sm5);

			FreshHorT(TodayApi.enumUpdateReason.UR_NEW_MESSAGE);

			this.Visible = false;
		}

		private void OnCopyData(COPYDATASTRUCT cd)
		{
			label1.Text = cd.ToString();
			this.Show();
		}

		public bool WndProc(ref Microsoft.WindowsCE.Forms.Message m)
		{
			switch( m.Msg )
			{
				case TodayApi.FWM_HORT_IS_FETION_ALIVE:
				{
					m.Result = (IntPtr)1;
					return true;
				}

				case TodayApi.FWM_HORT_START:
				{
					label1.Text = "today start!" + m.WParam.ToString();
					// The start message carries the module's current window handle in wParam,
					// which replaces the one from initialization, and the whole list is then
					// resent with UR_NORMAL.
					this.m_hWndHorT = m.WParam;
					FreshHorT();
					return true;
				}

				case TodayApi.FWM_HORT_END:
				{
					label1.Text = "today end!";
					this.m_hWndHorT = IntPtr.Zero;
					return true;
				}

				case Win32Const.WM_COPYDATA:
				{
					IntPtr hWndFrom = m.WParam;
					// Copy data is read only when wParam names the attached module; from any other
					// sender it is ignored but still reported as handled.
					if ( hWndFrom == m_hWndHorT )
					{
						COPYDATASTRUCT cd = new COPYDATASTRUCT(m.LParam);
						OnCopyData(cd);
					}

					return true;
				}

				default:
				{
					return false;
				}
			}
		}

		private void FreshHorT()
		{
			FreshHorT(TodayApi.enumUpdateReason.UR_NORMAL);
		}

		private bool IsHorTOk()
		{
			return m_hWndHorT != IntPtr.Zero;
		}

		/// <summary>
		/// Sends begin-update with the reason in wParam, then one CDTOKEN_UPDATE copy-data call per
		/// entry in list order, then end-update; the full list goes out each time, not just new
		/// entries.
		/// </summary>
		private void FreshHorT(TodayApi.enumUpdateReason reason)
		{
			if ( IsHorTOk() )
			{
				Win32Api.SendMessage(m_hWndHorT, TodayApi.FWM_HORT_BEGIN_UPDATE, (int)reason, 0);

				foreach (SMS_HorT sm in m_smsList)
				{
					StringBuilder b = sm.MakeStringBuilder();
					TodayApi.CopyDataToFetionHorT(m_hWndHorT,m_MessageWindow.Hwnd,(int)TodayApi.enumCopyDataToken_from_Fetion.CDTOKEN_UPDATE,b.ToString(),b.Length);
				}

				Win32Api.SendMessage(m_hWndHorT, TodayApi.FWM_HORT_END_UPDATE, 0, 0);
			}
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			timer1.Enabled = true;
		}

		/// <summary>
		/// Fires every 5000 ms once enabled, and nothing in this form disables it, so each tick
		/// adds one entry and resends every entry added so far.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			string strPicPath = "\\0.png";
			string strTime = System.DateTime.Now.ToString();
			SMS_HorT sm1 = new SMS_HorT(strTime,strPicPath,strTime+"昵称",strTime+"信息",System.DateTime.Now);
			this.m_smsList.Insert(m_smsList.Count,sm1);
			FreshHorT(TodayApi.enumUpdateReason.UR_NEW_MESSAGE);
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			TodayApi.EnableToday(true);
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			TodayApi.EnableToday(false);
		}

		private void menuItem8_Click(object sender, System.EventArgs e)
		{
			TodayApi.RegisterToday("\\Windows\\FetionToday.dll");
		}

		private void menuItem10_Click(object sender, System.EventArgs e)
		{
			Com.ComApi.RegisterComDll("\\Windows\\FetionToday.dll");
		}

		static void Main()
		{
			Application.Run(new HortTestForm());
		}
	}
}
