/*
 * Runs Form1 through its named controls while a Python process serves angles on a serial port
 * path, then checks control states, displayed angles, message box texts and CSV log rows. Each
 * test first calls Start, directly or through StartPolling, which writes the angles file, launches
 * the process and shows the form. Helpers then find controls by name and pump messages, raising
 * DataReceived themselves through reflection. Dispose undoes Start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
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
		/// <summary>
		/// The device process reads its X and Y angles from this file, so rewriting it during a
		/// test changes what the device reports.
		/// </summary>
		readonly string angles = System.IO.Path.GetTempFileName();
		static readonly MethodInfo raiseDataReceived = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
		static readonly object chars = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
		/// <summary>
		/// Each test gets a fresh folder, so LogRows can expect exactly one CSV file in it.
		/// </summary>
		readonly string folder = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		Process device;
		Form1 form;

		void Start(string mode, string xy)
		{
			File.WriteAllText(angles, xy);
			// Any leftover port path is removed so that the wait loop below ends only when the new
			// process creates it.
			File.Delete(Port);
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// Walks up from the test binaries' directory until it finds the script, so the script
			// runs with that ancestor as its working directory.
			while (!File.Exists(System.IO.Path.Combine(dir, "stubs", "inclinometer.py")))
				dir = Directory.GetParent(dir).FullName;
			// The arguments are mode (command or polling), device ID 00, the angles file and the
			// port path; 00 is the ID the error test later gets an answer from.
			device = Process.Start(new ProcessStartInfo("python3", $"stubs/inclinometer.py {mode} 00 \"{angles}\" {Port}") { WorkingDirectory = dir, UseShellExecute = false });
			// Waits up to 100 × 50 ms = 5 s for the port path, then goes on whether or not it
			// appeared.
			for (int i = 0; i < 100 && !File.Exists(Port); i++)
				Thread.Sleep(50);
			// The form is built only after the port exists, since the first test expects the port
			// in listPorts.
			form = new Form1();
			form.Show();
		}

		public void Dispose()
		{
			if (Form1.mySerialPort.IsOpen)
				Form1.mySerialPort.Close();
			// The static port outlives the form, so the handler is removed by building an equal
			// delegate on the form's DataReceived method. Without this, the next test's data would
			// also reach this disposed form.
			Form1.mySerialPort.DataReceived -= (SerialDataReceivedEventHandler)Delegate.CreateDelegate(typeof(SerialDataReceivedEventHandler), form, "DataReceived");
			form.Dispose();
			// Waiting for exit ensures the process is gone before the port path and angles file
			// are deleted.
			device.Kill();
			device.WaitForExit();
			File.Delete(Port);
			File.Delete(angles);
			Directory.Delete(folder, true);
		}

		T Get<T>(string name) where T : Control
		{
			// Searches nested containers too, such as grpMode's radio buttons; it throws if no
			// control has that name.
			return (T)form.Controls.Find(name, true)[0];
		}

		void Click(string name)
		{
			Get<Button>(name).PerformClick();
		}

		/// <summary>
		/// Pumps messages until the condition holds or the seconds pass, raising DataReceived while the port
		/// has bytes to read, as the runtime does on Windows (and stubs/SerialEvents.cs here).
		/// </summary>
		void PumpUntil(Func<bool> condition, double seconds = 3)
		{
			// The condition is checked before each round, so the method returns at once if it
			// already holds. On timeout it returns silently and callers assert afterwards. With a
			// condition that is always false, it simply runs the form for the given seconds.
			DateTime deadline = DateTime.Now.AddSeconds(seconds);
			while (!condition() && DateTime.Now < deadline)
			{
				if (Form1.mySerialPort.IsOpen && Form1.mySerialPort.BytesToRead > 0)
					raiseDataReceived.Invoke(Form1.mySerialPort, new[] { chars });
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Clicks the button and returns the text of the message box it shows, closing the box.</summary>
		string ClickForMessage(string name)
		{
			string text = null;
			// This timer ticks on the test thread inside the message box's modal loop, which runs
			// within PerformClick, so it can read and close the box. If no box appears, Click
			// returns and text stays null.
			var closer = new System.Windows.Forms.Timer { Interval = 50 };
			closer.Tick += (s, e) =>
			{
				foreach (Form box in Application.OpenForms)
					if (box.GetType().Name == "MessageBoxForm")
					{
						// The box text is read from the box's non-public msgbox_text field, with
						// the type and field both looked up by name.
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

		string[] LogRows()
		{
			// Single throws unless exactly one log file exists.
			string[] lines = File.ReadAllLines(Directory.GetFiles(folder, "LORMERIA Data *.csv").Single());
			// The expected header ends with a trailing space.
			Assert.Equal("Time & Date, Interval (s), X-Angle, Y-Angle ", lines[0]);
			return lines.Skip(1).ToArray();
		}

		void StartPolling(string xy)
		{
			Start("polling", xy);
			Open();
			// Polling is chosen after opening because the mode group is enabled only while the
			// port is open.
			Get<RadioButton>("rbPMode").PerformClick();
		}

		/// <summary>Pumps until the displays show the angles, then checks them.</summary>
		void AssertShows(string x, string y)
		{
			Func<string[]> shown = () => new[] { Get<TextBox>("txtXDisplay").Text, Get<TextBox>("txtYDisplay").Text };
			PumpUntil(() => shown().SequenceEqual(new[] { x, y }));
			Assert.Equal(new[] { x, y }, shown());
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
			// The form shows two integer digits and two decimals: -5.67 appears as -05.67, and
			// -1.5 as -01.50.
			AssertShows("12.34", "-05.67");

			File.WriteAllText(angles, "-1.5 33");
			Click("cmdCall");
			AssertShows("-01.50", "33.00");
		}

		[Fact]
		public void OpenAndGetAngleErrorsGiveAMessageAndTheFormGoesOn()
		{
			const string deadPort = "/dev/ttyUSB8";
			// A symlink to a missing target makes the path exist while opening it fails.
			Process.Start("ln", "-sfn /nonexistent " + deadPort).WaitForExit();
			try
			{
				Start("command", "1 2");
				Assert.Equal("Please select a port", ClickForMessage("btnOpen"));
				AssertClosedState();

				Get<ListBox>("listPorts").SelectedItem = deadPort;
				Assert.StartsWith("Could not open " + deadPort, ClickForMessage("btnOpen"));
				AssertClosedState();
			}
			finally
			{
				File.Delete(deadPort);
			}

			// The dead link is deleted by now, and Open selects the real port.
			Open();
			Get<TextBox>("txtEnterID").Text = "07";
			Assert.Equal("No answer from device 07", ClickForMessage("cmdCall"));

			Get<TextBox>("txtEnterID").Text = "00";
			Click("cmdCall");
			AssertShows("01.00", "02.00");
		}

		[Fact]
		public void PollingModeShowsTheStreamedAngles()
		{
			StartPolling("12.34 -5.67");
			AssertShows("12.34", "-05.67");

			File.WriteAllText(angles, "-1.5 33");
			AssertShows("-01.50", "33.00");
		}

		[Fact]
		public void LoggingWritesARowPerIntervalWithTheStreamedAngles()
		{
			StartPolling("12.34 -5.67");
			AssertShows("12.34", "-05.67");
			Get<TextBox>("txtLoggingPath").Text = folder;
			Get<TextBox>("txtInterval").Text = "0.1";
			Click("btnStart");
			Assert.Equal("LORMERIA Demo  --  Logging Data", form.Text);
			PumpUntil(() => false, 1);
			Click("btnStop");
			Assert.Equal("LORMERIA Demo", form.Text);

			string[] rows = LogRows();
			// One second at 0.1 s per row gives about 10 rows; the range 3–11 allows for timing
			// slack.
			Assert.InRange(rows.Length, 3, 11);
			Assert.All(rows, row => Assert.EndsWith(", 0.1, 12.34, -05.67", row));
			// Once stopped, another half second of pumping must add no rows.
			PumpUntil(() => false, 0.5);
			Assert.Equal(rows.Length, LogRows().Length);
		}

		[Fact]
		public void LoggingOnlyOnChangeWritesARowWhenTheAnglesChange()
		{
			StartPolling("12.34 -5.67");
			AssertShows("12.34", "-05.67");
			Get<TextBox>("txtLoggingPath").Text = folder;
			Get<CheckBox>("checkChange").Checked = true;
			Click("btnStart");
			PumpUntil(() => false, 1);
			// With only-on-change set, unchanged angles produce just the first row.
			Assert.Single(LogRows());

			File.WriteAllText(angles, "1 2");
			AssertShows("01.00", "02.00");
			PumpUntil(() => false, 0.5);
			Click("btnStop");
			string[] rows = LogRows();
			Assert.Equal(2, rows.Length);
			Assert.EndsWith(", 01.00, 02.00", rows[1]);
		}

		[Fact]
		public void StartAndTheIntervalBoxRejectWhatIsMissingOrOutOfRange()
		{
			StartPolling("0 0");
			Assert.Equal("Please specify a folder", ClickForMessage("btnStart"));
			Get<TextBox>("txtLoggingPath").Text = folder;
			foreach (string interval in new[] { "0", "soon" })
			{
				Get<TextBox>("txtInterval").Text = interval;
				Assert.Equal("Please enter a valid interval", ClickForMessage("btnStart"));
			}
			// Rejected starts must create no file and leave the title unchanged.
			Assert.Empty(Directory.GetFiles(folder));
			Assert.Equal("LORMERIA Demo", form.Text);

			// Enter applies an interval in range and restores the current one over one out of range.
			TextBox box = Get<TextBox>("txtInterval");
			MethodInfo keyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (string interval in new[] { "0.3", "1801" })
			{
				box.Text = interval;
				// Invoking the protected OnKeyPress with carriage return simulates Enter. Once 0.3
				// has been applied, the out-of-range 1801 is replaced by 0.3.
				keyPress.Invoke(box, new object[] { new KeyPressEventArgs((char)13) });
			}
			Assert.Equal("0.3", box.Text);
		}
	}
}
