// Stand-in for the runtime's part of SerialPort.DataReceived, which Mono never raises: it starts the
// LORMERIA Demo and, while Form1.mySerialPort is open and has bytes to read, raises DataReceived
// through SerialPort's non-public OnDataReceived, one event at a time, as Windows does.
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using components;

static class SerialEvents
{
	[STAThread]
	static void Main()
	{
		MethodInfo raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
		object chars = Activator.CreateInstance(typeof(SerialDataReceivedEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { SerialData.Chars }, null);
		var events = new Thread(() =>
		{
			while (true)
			{
				bool waiting;
				try
				{
					waiting = Form1.mySerialPort.IsOpen && Form1.mySerialPort.BytesToRead > 0;
				}
				catch (InvalidOperationException)  // closed between the two checks
				{
					waiting = false;
				}
				if (waiting)
					raise.Invoke(Form1.mySerialPort, new[] { chars });
				else
					Thread.Sleep(5);
			}
		});
		events.IsBackground = true;
		events.Start();
		typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
	}
}
