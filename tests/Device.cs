using System;
using System.Collections.Generic;
using System.IO;
using Imps.Client.Mobile.Api.Win32Struct;
using Microsoft.WindowsCE.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Imps.Client.Mobile.Api.Tests
{
	/// <summary>
	/// A window of the device that records the messages it gets, and the text of WM_COPYDATA.
	/// </summary>
	class Recorder : MessageWindow
	{
		public readonly List<Message> Messages = new List<Message>();
		public readonly List<string> Texts = new List<string>();

		protected override void WndProc(ref Message m)
		{
			Messages.Add(m);
			if (m.Msg == Win32Const.WM_COPYDATA)
				Texts.Add(new COPYDATASTRUCT(m.LParam).ToString());
			m.Result = (IntPtr)1;
		}
	}

	/// <summary>
	/// Device facts for one test: the stand-in's own file with these lines after it.
	/// </summary>
	class Facts : IDisposable
	{
		readonly string m_path = Path.GetTempFileName();

		public Facts(params string[] lines)
		{
			string own = Path.Combine(Path.GetDirectoryName(typeof(Win32Api).Assembly.Location), "device.facts");
			File.WriteAllText(m_path, File.ReadAllText(own) + "\n" + string.Join("\n", lines) + "\n");
			Environment.SetEnvironmentVariable("DEVICE_FACTS", m_path);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("DEVICE_FACTS", null);
			File.Delete(m_path);
		}
	}
}
