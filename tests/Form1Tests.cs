using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using components;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LormeriaDemo.Tests
{
	/// <summary>
	/// Form1 as the program shows it, against the inclinometer stand-in (stubs/inclinometer.py) on a port of its own.
	/// </summary>
	public class Form1Tests : IDisposable
	{
		const string Port = "/dev/ttyUSB9";
		readonly string angles = System.IO.Path.GetTempFileName();
		Process device;
		Form1 form;

		void Start(string mode, string xy)
		{
			File.WriteAllText(angles, xy);
			File.Delete(Port);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(System.IO.Path.Combine(dir, "stubs", "inclinometer.py")))
				dir = Directory.GetParent(dir).FullName;
			device = Process.Start(new ProcessStartInfo("python3", $"stubs/inclinometer.py {mode} 00 \"{angles}\" {Port}") { WorkingDirectory = dir, UseShellExecute = false });
			for (int i = 0; i < 100 && !File.Exists(Port); i++)
				Thread.Sleep(50);
			form = new Form1();
			form.Show();
		}

		public void Dispose()
		{
			if (Form1.mySerialPort.IsOpen)
				Form1.mySerialPort.Close();
			form.Dispose();
			device.Kill();
			device.WaitForExit();
			File.Delete(Port);
			File.Delete(angles);
		}

		T Get<T>(string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		void Click(string name)
		{
			Get<Button>(name).PerformClick();
		}

		/// <summary>Pumps messages until the condition holds or three seconds pass.</summary>
		void PumpUntil(Func<bool> condition)
		{
			DateTime deadline = DateTime.Now.AddSeconds(3);
			while (!condition() && DateTime.Now < deadline)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Clicks the button and returns the text of the message box it shows, closing the box.</summary>
		string ClickForMessage(string name)
		{
			string text = null;
			var closer = new System.Windows.Forms.Timer { Interval = 50 };
			closer.Tick += (s, e) =>
			{
				foreach (Form box in Application.OpenForms)
					if (box.GetType().Name == "MessageBoxForm")
					{
						text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
						box.Close();
						break;
					}
			};
			closer.Start();
			Click(name);
			closer.Dispose();
			return text;
		}

		void Open()
		{
			Get<ListBox>("listPorts").SelectedItem = Port;
			Click("btnOpen");
		}

		void AssertClosedState()
		{
			Assert.False(Form1.mySerialPort.IsOpen);
			Assert.Equal("COM Closed", Get<TextBox>("txtComStatus").Text);
			foreach (string name in new[] { "listPorts", "btnOpen", "btnExit" })
				Assert.True(Get<Control>(name).Enabled, name);
			foreach (string name in new[] { "btnClose", "cmdCall", "btnStart", "btnStop", "btnBrowse", "txtEnterID", "txtInterval", "grpMode", "checkChange" })
				Assert.False(Get<Control>(name).Enabled, name);
		}

		[Fact]
		public void StartListsTheDevicesPortWithOnlyOpenAndExitEnabled()
		{
			Start("command", "0 0");
			Assert.Equal("LORMERIA Demo", form.Text);
			Assert.Contains(Port, Get<ListBox>("listPorts").Items.Cast<object>());
			AssertClosedState();
		}

		[Fact]
		public void OpenComEnablesCommandModeAndCloseComRestoresTheStart()
		{
			Start("command", "0 0");
			Open();
			Assert.True(Form1.mySerialPort.IsOpen);
			Assert.Equal(Port, Form1.mySerialPort.PortName);
			Assert.Equal("COM Open", Get<TextBox>("txtComStatus").Text);
			foreach (string name in new[] { "grpMode", "btnClose", "cmdCall", "txtEnterID", "btnExit" })
				Assert.True(Get<Control>(name).Enabled, name);
			foreach (string name in new[] { "listPorts", "btnOpen", "btnStart", "btnBrowse", "txtInterval" })
				Assert.False(Get<Control>(name).Enabled, name);

			Click("btnClose");
			AssertClosedState();
		}

		[Fact]
		public void GetAngleShowsTheAnglesTheDeviceAnswers()
		{
			Start("command", "12.34 -5.67");
			Open();
			Click("cmdCall");
			PumpUntil(() => Get<TextBox>("txtXDisplay").Text == "12.34");
			Assert.Equal("12.34", Get<TextBox>("txtXDisplay").Text);
			Assert.Equal("-05.67", Get<TextBox>("txtYDisplay").Text);

			File.WriteAllText(angles, "-1.5 33");
			Click("cmdCall");
			PumpUntil(() => Get<TextBox>("txtXDisplay").Text == "-01.50");
			Assert.Equal("-01.50", Get<TextBox>("txtXDisplay").Text);
			Assert.Equal("33.00", Get<TextBox>("txtYDisplay").Text);
		}

		[Fact]
		public void ErrorsGiveAMessageAndTheFormGoesOn()
		{
			Start("command", "1 2");
			Assert.Equal("Please select a port", ClickForMessage("btnOpen"));
			AssertClosedState();

			Open();
			Get<TextBox>("txtEnterID").Text = "07";
			Assert.Equal("No answer from device 07", ClickForMessage("cmdCall"));

			Get<TextBox>("txtEnterID").Text = "00";
			Click("cmdCall");
			PumpUntil(() => Get<TextBox>("txtXDisplay").Text == "01.00");
			Assert.Equal("02.00", Get<TextBox>("txtYDisplay").Text);
		}
	}
}
