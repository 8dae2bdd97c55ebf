/*
 * Reads two tilt angles from a device on a serial port, shows them, and can log them to a CSV
 * file. The constructor lists the ports and leaves only port selection, Open and Exit usable;
 * opening the shared static port then enables the controls of the checked mode. In command mode
 * Get Angle writes a request and reads the reply at once. In polling mode the DataReceived event
 * parses each incoming line into the angle text fields, and myTimer, ticking every 40 ms, copies
 * those fields into the displays. Logging starts LogTimer, which appends the same fields as one
 * CSV row per tick.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;

namespace components
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		//*************************   Designer  ************************
		
		//-------------Declare Buttons etc.---------------
		private System.Windows.Forms.TextBox txtXDisplay;
		private System.Windows.Forms.TextBox txtYDisplay;
		private System.Windows.Forms.RadioButton rbPMode;
		private System.Windows.Forms.RadioButton rbCMode;
		private System.Windows.Forms.Button cmdCall;
		private System.Windows.Forms.Label lblXLabel;
		private System.Windows.Forms.Label lblYLabel;
		private System.Windows.Forms.GroupBox grpMode;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Timer myTimer;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.TextBox txtComStatus;
		private System.Windows.Forms.ListBox listPorts;
		private System.Windows.Forms.Label lblPorts;
		private System.Windows.Forms.Label lblCOMSettings;
		private System.Windows.Forms.Label lblOptions;
		private System.Windows.Forms.Label lblDataLogging;
		private System.Windows.Forms.LinkLabel linkDatasheets;
		private System.Windows.Forms.LinkLabel linkWebsite;
		private System.Windows.Forms.Label lblTechSupp;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblPhone;
		private System.Windows.Forms.FolderBrowserDialog browserLogging;
		private System.Windows.Forms.TextBox txtLoggingPath;
		private System.Windows.Forms.Label lblSelectFolder;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnStart;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.TextBox txtInterval;
		private System.Windows.Forms.Label lblInterval1;
		private System.Windows.Forms.Label lblInterval2;
		private System.Windows.Forms.Timer LogTimer;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtEnterID;
		private System.Windows.Forms.Label lblEnterID;
		private System.Windows.Forms.CheckBox checkChange;

		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Last accepted angles as display text, written only by ReadAngles and read by timer_Tick
		/// and LogTimer_Tick; null until the first valid reading, so an early tick blanks the
		/// displays.
		/// </summary>
		private string x_angle_text;
		private string y_angle_text;

		private double xangle;
		private double yangle;

		/// <summary>
		/// FolderPath is taken from the folder box at Start; Path is the CSV file of the current
		/// logging run, which every LogTimer tick appends to.
		/// </summary>
		private string FolderPath;
		private string Path;

		private int error;

		private string data;

		/// <summary>
		/// Concatenated X and Y text of the last row written and of the current tick, compared for
		/// "Only log on change"; Start resets both to "".
		/// </summary>
		private string datalast;
		private string datacheck;

		/// <summary>
		/// One port for the whole application; each Open reuses it with the newly selected
		/// PortName, and the handler is attached to it once in the constructor.
		/// </summary>
		public static SerialPort mySerialPort = new SerialPort();

		private static bool exitFlag = true;
		private static bool Logging = false;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// BeginUpdate and EndUpdate stop the list redrawing once per added port name.
			listPorts.BeginUpdate();

			//Use the SerialPort class's static GetPortNames method to retrieve the 
			//names of all available serial ports. This line returns a string[].
			string[] strPortName = SerialPort.GetPortNames();

			foreach (string str in strPortName)
			{
				listPorts.Items.Add(str);
			}


			listPorts.EndUpdate();

			//Readings come in through DataReceived; registered once, as the port is shared
			mySerialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceived);


			//Disable all buttons first
			foreach (Control ctrls in this.Controls)
			{
				// The exact type is compared, so only plain Button and TextBox children of the
				// form are matched; the radio buttons sit inside grpMode and are covered by
				// disabling the group.
				if (ctrls.GetType ()==typeof(Button))
				{
					ctrls.Enabled = false;
				}

				if (ctrls.GetType () == typeof(TextBox))
				{
					ctrls.Enabled = false;
				}

			}

			// After this only the port list, Open and Exit work, so a port must be opened before
			// any reading or logging control can be used.
			grpMode.Enabled = false;
			listPorts.Enabled = true;
			btnOpen.Enabled = true;
			btnExit.Enabled = true;
			checkChange.Enabled = false;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.txtXDisplay = new System.Windows.Forms.TextBox();
			this.txtYDisplay = new System.Windows.Forms.TextBox();
			this.rbPMode = new System.Windows.Forms.RadioButton();
			this.rbCMode = new System.Windows.Forms.RadioButton();
			this.cmdCall = new System.Windows.Forms.Button();
			this.lblXLabel = new System.Windows.Forms.Label();
			this.lblYLabel = new System.Windows.Forms.Label();
			this.grpMode = new System.Windows.Forms.GroupBox();
			this.btnExit = new System.Windows.Forms.Button();
			this.myTimer = new System.Windows.Forms.Timer(this.components);
			this.btnOpen = new System.Windows.Forms.Button();
			this.txtComStatus = new System.Windows.Forms.TextBox();
			this.listPorts = new System.Windows.Forms.ListBox();
			this.lblPorts = new System.Windows.Forms.Label();
			this.lblCOMSettings = new System.Windows.Forms.Label();
			this.lblOptions = new System.Windows.Forms.Label();
			this.lblDataLogging = new System.Windows.Forms.Label();
			this.linkDatasheets = new System.Windows.Forms.LinkLabel();
			this.linkWebsite = new System.Windows.Forms.LinkLabel();
			this.lblTechSupp = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblPhone = new System.Windows.Forms.Label();
			this.browserLogging = new System.Windows.Forms.FolderBrowserDialog();
			this.txtLoggingPath = new System.Windows.Forms.TextBox();
			this.lblSelectFolder = new System.Windows.Forms.Label();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.btnStop = new System.Windows.Forms.Button();
			this.txtInterval = new System.Windows.Forms.TextBox();
			this.lblInterval1 = new System.Windows.Forms.Label();
			this.lblInterval2 = new System.Windows.Forms.Label();
			this.LogTimer = new System.Windows.Forms.Timer(this.components);
			this.btnClose = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblEnterID = new System.Windows.Forms.Label();
			this.txtEnterID = new System.Windows.Forms.TextBox();
			this.checkChange = new System.Windows.Forms.CheckBox();
			this.grpMode.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// txtXDisplay
			// 
			this.txtXDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtXDisplay.Location = new System.Drawing.Point(94, 148);
			this.txtXDisplay.Name = "txtXDisplay";
			this.txtXDisplay.ReadOnly = true;
			this.txtXDisplay.Size = new System.Drawing.Size(115, 29);
			this.txtXDisplay.TabIndex = 0;
			this.txtXDisplay.Text = "00.00";
			this.txtXDisplay.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// txtYDisplay
			// 
			this.txtYDisplay.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.txtYDisplay.Location = new System.Drawing.Point(290, 148);
			this.txtYDisplay.Name = "txtYDisplay";
			this.txtYDisplay.ReadOnly = true;
			this.txtYDisplay.Size = new System.Drawing.Size(115, 29);
			this.txtYDisplay.TabIndex = 1;
			this.txtYDisplay.Text = "00.00";
			this.txtYDisplay.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// rbPMode
			// 
			this.rbPMode.AutoSize = true;
			this.rbPMode.Location = new System.Drawing.Point(6, 45);
			this.rbPMode.Name = "rbPMode";
			this.rbPMode.Size = new System.Drawing.Size(86, 17);
			this.rbPMode.TabIndex = 2;
			this.rbPMode.Text = "&Polling Mode";
			this.rbPMode.UseVisualStyleBackColor = true;
			// 
			// rbCMode
			// 
			this.rbCMode.AutoSize = true;
			this.rbCMode.Checked = true;
			this.rbCMode.Location = new System.Drawing.Point(6, 19);
			this.rbCMode.Name = "rbCMode";
			this.rbCMode.Size = new System.Drawing.Size(102, 17);
			this.rbCMode.TabIndex = 3;
			this.rbCMode.TabStop = true;
			this.rbCMode.Text = "&Command Mode";
			this.rbCMode.UseVisualStyleBackColor = true;
			this.rbCMode.CheckedChanged += new System.EventHandler(this.rbCMode_CheckedChanged);
			// 
			// cmdCall
			// 
			this.cmdCall.Location = new System.Drawing.Point(370, 233);
			this.cmdCall.Name = "cmdCall";
			this.cmdCall.Size = new System.Drawing.Size(100, 23);
			this.cmdCall.TabIndex = 4;
			this.cmdCall.Text = "&Get Angle";
			this.cmdCall.UseVisualStyleBackColor = true;
			this.cmdCall.Click += new System.EventHandler(this.cmdCall_Click);
			// 
			// lblXLabel
			// 
			this.lblXLabel.AutoSize = true;
			this.lblXLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblXLabel.Location = new System.Drawing.Point(125, 129);
			this.lblXLabel.Name = "lblXLabel";
			this.lblXLabel.Size = new System.Drawing.Size(55, 16);
			this.lblXLabel.TabIndex = 5;
			this.lblXLabel.Text = "X-Angle";
			// 
			// lblYLabel
			// 
			this.lblYLabel.AutoSize = true;
			this.lblYLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblYLabel.Location = new System.Drawing.Point(321, 129);
			this.lblYLabel.Name = "lblYLabel";
			this.lblYLabel.Size = new System.Drawing.Size(56, 16);
			this.lblYLabel.TabIndex = 6;
			this.lblYLabel.Text = "Y-Angle";
			// 
			// grpMode
			// 
			this.grpMode.Controls.Add(this.rbCMode);
			this.grpMode.Controls.Add(this.rbPMode);
			this.grpMode.Location = new System.Drawing.Point(16, 217);
			this.grpMode.Name = "grpMode";
			this.grpMode.Size = new System.Drawing.Size(175, 77);
			this.grpMode.TabIndex = 7;
			this.grpMode.TabStop = false;
			this.grpMode.Text = "Select the mode the device is in";
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(395, 485);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(75, 23);
			this.btnExit.TabIndex = 8;
			this.btnExit.Text = "E&xit";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// myTimer
			// 
			this.myTimer.Enabled = true;
			this.myTimer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// btnOpen
			// 
			this.btnOpen.Location = new System.Drawing.Point(361, 34);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.Size = new System.Drawing.Size(100, 23);
			this.btnOpen.TabIndex = 9;
			this.btnOpen.Text = "&Open COM";
			this.btnOpen.UseVisualStyleBackColor = true;
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// txtComStatus
			// 
			this.txtComStatus.Location = new System.Drawing.Point(361, 88);
			this.txtComStatus.Name = "txtComStatus";
			this.txtComStatus.ReadOnly = true;
			this.txtComStatus.Size = new System.Drawing.Size(100, 20);
			this.txtComStatus.TabIndex = 10;
			this.txtComStatus.Text = "COM Closed";
			this.txtComStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// listPorts
			// 
			this.listPorts.FormattingEnabled = true;
			this.listPorts.Location = new System.Drawing.Point(195, 44);
			this.listPorts.Name = "listPorts";
			this.listPorts.Size = new System.Drawing.Size(100, 69);
			this.listPorts.TabIndex = 22;
			// 
			// lblPorts
			// 
			this.lblPorts.AutoSize = true;
			this.lblPorts.Location = new System.Drawing.Point(192, 28);
			this.lblPorts.Name = "lblPorts";
			this.lblPorts.Size = new System.Drawing.Size(68, 13);
			this.lblPorts.TabIndex = 23;
			this.lblPorts.Text = "Select a Port";
			// 
			// lblCOMSettings
			// 
			this.lblCOMSettings.AutoSize = true;
			this.lblCOMSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCOMSettings.Location = new System.Drawing.Point(13, 5);
			this.lblCOMSettings.Name = "lblCOMSettings";
			this.lblCOMSettings.Size = new System.Drawing.Size(113, 18);
			this.lblCOMSettings.TabIndex = 24;
			this.lblCOMSettings.Text = "COM Settings";
			// 
			// lblOptions
			// 
			this.lblOptions.AutoSize = true;
			this.lblOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblOptions.Location = new System.Drawing.Point(9, 196);
			this.lblOptions.Name = "lblOptions";
			this.lblOptions.Size = new System.Drawing.Size(67, 18);
			this.lblOptions.TabIndex = 28;
			this.lblOptions.Text = "Options";
			// 
			// lblDataLogging
			// 
			this.lblDataLogging.AutoSize = true;
			this.lblDataLogging.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDataLogging.Location = new System.Drawing.Point(13, 310);
			this.lblDataLogging.Name = "lblDataLogging";
			this.lblDataLogging.Size = new System.Drawing.Size(107, 18);
			this.lblDataLogging.TabIndex = 29;
			this.lblDataLogging.Text = "Data Logging";
			// 
			// linkDatasheets
			// 
			this.linkDatasheets.AutoSize = true;
			this.linkDatasheets.Location = new System.Drawing.Point(13, 422);
			this.linkDatasheets.Name = "linkDatasheets";
			this.linkDatasheets.Size = new System.Drawing.Size(96, 13);
			this.linkDatasheets.TabIndex = 32;
			this.linkDatasheets.TabStop = true;
			this.linkDatasheets.Text = "LORMERIA Datasheets";
			this.linkDatasheets.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDatasheets_LinkClicked);
			// 
			// linkWebsite
			// 
			this.linkWebsite.AutoSize = true;
			this.linkWebsite.LinkArea = new System.Windows.Forms.LinkArea(25, 25);
			this.linkWebsite.Location = new System.Drawing.Point(13, 437);
			this.linkWebsite.Name = "linkWebsite";
			this.linkWebsite.Size = new System.Drawing.Size(272, 17);
			this.linkWebsite.TabIndex = 33;
			this.linkWebsite.TabStop = true;
			this.linkWebsite.Text = "For more products, visit www.inclinometers.example";
			this.linkWebsite.UseCompatibleTextRendering = true;
			this.linkWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWebsite_LinkClicked);
			// 
			// lblTechSupp
			// 
			this.lblTechSupp.AutoSize = true;
			this.lblTechSupp.Location = new System.Drawing.Point(12, 456);
			this.lblTechSupp.Name = "lblTechSupp";
			this.lblTechSupp.Size = new System.Drawing.Size(87, 13);
			this.lblTechSupp.TabIndex = 34;
			this.lblTechSupp.Text = "For tech support:";
			// 
			// lblEmail
			// 
			this.lblEmail.AutoSize = true;
			this.lblEmail.Location = new System.Drawing.Point(13, 473);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(181, 13);
			this.lblEmail.TabIndex = 35;
			this.lblEmail.Text = "Email: tech@inclinometers.example";
			// 
			// lblPhone
			// 
			this.lblPhone.AutoSize = true;
			this.lblPhone.Location = new System.Drawing.Point(13, 490);
			this.lblPhone.Name = "lblPhone";
			this.lblPhone.Size = new System.Drawing.Size(143, 13);
			this.lblPhone.TabIndex = 36;
			this.lblPhone.Text = "Phone: +44 (0)20 7946 0000";
			// 
			// txtLoggingPath
			// 
			this.txtLoggingPath.Location = new System.Drawing.Point(19, 384);
			this.txtLoggingPath.Name = "txtLoggingPath";
			this.txtLoggingPath.ReadOnly = true;
			this.txtLoggingPath.Size = new System.Drawing.Size(254, 20);
			this.txtLoggingPath.TabIndex = 37;
			// 
			// lblSelectFolder
			// 
			this.lblSelectFolder.AutoSize = true;
			this.lblSelectFolder.Location = new System.Drawing.Point(16, 368);
			this.lblSelectFolder.Name = "lblSelectFolder";
			this.lblSelectFolder.Size = new System.Drawing.Size(137, 13);
			this.lblSelectFolder.TabIndex = 38;
			this.lblSelectFolder.Text = "Select a folder to save data";
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(274, 382);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(75, 23);
			this.btnBrowse.TabIndex = 39;
			this.btnBrowse.Text = "Bro&wse";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnStart
			// 
			this.btnStart.Location = new System.Drawing.Point(395, 327);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(75, 23);
			this.btnStart.TabIndex = 40;
			this.btnStart.Text = "&Start";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(395, 353);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(75, 23);
			this.btnStop.TabIndex = 41;
			this.btnStop.Text = "S&top";
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// txtInterval
			// 
			this.txtInterval.Location = new System.Drawing.Point(289, 329);
			this.txtInterval.Name = "txtInterval";
			this.txtInterval.Size = new System.Drawing.Size(100, 20);
			this.txtInterval.TabIndex = 42;
			this.txtInterval.Text = "0.1";
			this.txtInterval.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.txtInterval.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtInterval_KeyPress);
			// 
			// lblInterval1
			// 
			this.lblInterval1.AutoSize = true;
			this.lblInterval1.Location = new System.Drawing.Point(16, 332);
			this.lblInterval1.Name = "lblInterval1";
			this.lblInterval1.Size = new System.Drawing.Size(257, 13);
			this.lblInterval1.TabIndex = 43;
			this.lblInterval1.Text = "Enter an (approximate) interval to log data in seconds";
			// 
			// lblInterval2
			// 
			this.lblInterval2.AutoSize = true;
			this.lblInterval2.Location = new System.Drawing.Point(16, 347);
			this.lblInterval2.Name = "lblInterval2";
			this.lblInterval2.Size = new System.Drawing.Size(204, 13);
			this.lblInterval2.TabIndex = 44;
			this.lblInterval2.Text = "Enter a value between 0.1-1800 (30 mins)";
			// 
			// LogTimer
			// 
			this.LogTimer.Tick += new System.EventHandler(this.LogTimer_Tick);
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(361, 61);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(100, 23);
			this.btnClose.TabIndex = 45;
			this.btnClose.Text = "Clos&e COM";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(12, 21);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(150, 94);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 46;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(308, 413);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(175, 73);
			this.pictureBox2.TabIndex = 47;
			this.pictureBox2.TabStop = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.SystemColors.ActiveBorder;
			this.label1.Location = new System.Drawing.Point(-21, 291);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(637, 13);
			this.label1.TabIndex = 51;
			this.label1.Text = "_________________________________________________________________________________" +
				"________________________";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.ForeColor = System.Drawing.SystemColors.ActiveBorder;
			this.label2.Location = new System.Drawing.Point(-71, 180);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(637, 13);
			this.label2.TabIndex = 52;
			this.label2.Text = "_________________________________________________________________________________" +
				"________________________";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.ForeColor = System.Drawing.SystemColors.ActiveBorder;
			this.label3.Location = new System.Drawing.Point(-87, 109);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(637, 13);
			this.label3.TabIndex = 53;
			this.label3.Text = "_________________________________________________________________________________" +
				"________________________";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.ForeColor = System.Drawing.SystemColors.ActiveBorder;
			this.label4.Location = new System.Drawing.Point(-87, 401);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(637, 13);
			this.label4.TabIndex = 54;
			this.label4.Text = "_________________________________________________________________________________" +
				"________________________";
			// 
			// lblEnterID
			// 
			this.lblEnterID.AutoSize = true;
			this.lblEnterID.Location = new System.Drawing.Point(197, 238);
			this.lblEnterID.Name = "lblEnterID";
			this.lblEnterID.Size = new System.Drawing.Size(130, 13);
			this.lblEnterID.TabIndex = 55;
			this.lblEnterID.Text = "Device ID (in the form ##)";
			// 
			// txtEnterID
			// 
			this.txtEnterID.Location = new System.Drawing.Point(333, 235);
			this.txtEnterID.Name = "txtEnterID";
			this.txtEnterID.Size = new System.Drawing.Size(27, 20);
			this.txtEnterID.TabIndex = 56;
			this.txtEnterID.Text = "00";
			this.txtEnterID.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// checkChange
			// 
			this.checkChange.AutoSize = true;
			this.checkChange.Location = new System.Drawing.Point(365, 386);
			this.checkChange.Name = "checkChange";
			this.checkChange.Size = new System.Drawing.Size(118, 17);
			this.checkChange.TabIndex = 57;
			this.checkChange.Text = "Only log on change";
			this.checkChange.UseVisualStyleBackColor = true;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(495, 511);
			this.Controls.Add(this.checkChange);
			this.Controls.Add(this.txtEnterID);
			this.Controls.Add(this.lblEnterID);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.lblInterval2);
			this.Controls.Add(this.lblInterval1);
			this.Controls.Add(this.txtInterval);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnStart);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.lblSelectFolder);
			this.Controls.Add(this.txtLoggingPath);
			this.Controls.Add(this.lblPhone);
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.lblTechSupp);
			this.Controls.Add(this.linkWebsite);
			this.Controls.Add(this.linkDatasheets);
			this.Controls.Add(this.lblDataLogging);
			this.Controls.Add(this.lblOptions);
			this.Controls.Add(this.lblCOMSettings);
			this.Controls.Add(this.lblPorts);
			this.Controls.Add(this.listPorts);
			this.Controls.Add(this.txtComStatus);
			this.Controls.Add(this.btnOpen);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.lblYLabel);
			this.Controls.Add(this.lblXLabel);
			this.Controls.Add(this.cmdCall);
			this.Controls.Add(this.txtYDisplay);
			this.Controls.Add(this.txtXDisplay);
			this.Controls.Add(this.grpMode);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.pictureBox2);
			this.Name = "Form1";
			this.ShowIcon = false;
			this.Text = "LORMERIA Demo";
			this.grpMode.ResumeLayout(false);
			this.grpMode.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		private void btnExit_Click(object sender, System.EventArgs e) 
		{
			//close our port
			mySerialPort.Close();
			//exit the app
			Application.Exit();
		}

		private void btnOpen_Click(object sender, System.EventArgs e) 
		{
			//if a port had been selected
			if (listPorts.SelectedItem != null)
			{
				// PortName can be set here because Open is disabled while the port is open, so the
				// port is always closed at this point.
				mySerialPort.PortName = listPorts.SelectedItem.ToString();
				// A device that does not answer must not hang the form: ReadLine gives up after this.
				mySerialPort.ReadTimeout = 500;

				try
				{
					mySerialPort.Open();
				}
				catch (Exception ex)
				{
					// If Open throws, for example when the port is in use, the message names the
					// port and every control stays as it was.
					MessageBox.Show("Could not open " + mySerialPort.PortName + ": " + ex.Message, "Error", MessageBoxButtons.OK);
					return;
				}

				txtComStatus.Text = "COM Open";

				//Enable what an open port needs
				grpMode.Enabled = true;
				btnClose.Enabled = true;
				txtComStatus.Enabled = true;
				txtXDisplay.Enabled = true;
				txtYDisplay.Enabled = true;
				// The list and Open stay disabled until Close COM, which re-enables them.
				listPorts.Enabled = false;
				btnOpen.Enabled = false;

				//and the controls of the checked mode
				rbCMode_CheckedChanged(sender, e);
			}
			//show error message
			else
			{
				MessageBox.Show("Please select a port", "Error", MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Closes the port, then runs the Stop handler so LogTimer halts and the logging controls
		/// are restored, then locks the form down exactly as the constructor does.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e) 
		{
			mySerialPort.Close();
			txtComStatus.Text = "COM Closed";

			//logging stops with the port, as Stop would stop it
			btnStop_Click(sender, e);

			//Disable all buttons
			foreach (Control ctrls in this.Controls)
			{
				if (ctrls.GetType ()==typeof(Button))
				{
					ctrls.Enabled = false;
				}

				if (ctrls.GetType () == typeof(TextBox))
				{
					ctrls.Enabled = false;
				}


			}

			grpMode.Enabled = false;
			listPorts.Enabled = true;
			btnOpen.Enabled = true;
			btnExit.Enabled = true;
			checkChange.Enabled = false;
		}

		/// <summary>
		/// Runs for both changes of rbCMode, and is also called directly from Open, since the event
		/// fires only on a change. With two radio buttons, rbCMode unchecked means polling mode,
		/// which enables logging and starts the 40 ms display timer; command mode stops that timer
		/// and enables the device ID and Get Angle.
		/// </summary>
		private void rbCMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (rbCMode.Checked)
			{
				txtEnterID.Enabled = true;
				cmdCall.Enabled = true;

				btnBrowse.Enabled = false;
				btnStart.Enabled = false;
				btnStop.Enabled = false;
				txtInterval.Enabled = false;
				checkChange.Enabled = false;

				exitFlag = true;
				myTimer.Enabled = false;

			}
			
			else

			{
				txtEnterID.Enabled = false;
				cmdCall.Enabled = false;

				btnBrowse.Enabled = true;
				btnStart.Enabled = true;
				btnStop.Enabled = true;
				txtInterval.Enabled = true;
				checkChange.Enabled = true;

				myTimer.Interval = 40;
				exitFlag = false;
				myTimer.Start();

			}
			
		}

		/// <summary>
		/// In command mode DataReceived ignores incoming data, so the reply stays buffered for
		/// ReadAngles, which blocks the form for at most the 500 ms read timeout. On a timeout the
		/// displays keep their old values.
		/// </summary>
		private void cmdCall_Click(object sender, System.EventArgs e)
		{
			AskAngles(txtEnterID.Text);

			try
			{
				ReadAngles (ref xangle, ref yangle, ref x_angle_text, ref y_angle_text, error);
			}
			catch (TimeoutException)
			{
				MessageBox.Show("No answer from device " + txtEnterID.Text, "Error", MessageBoxButtons.OK);
				return;
			}

			//the timer fires once and shows the angles
			exitFlag = false;
			// timer_Tick stops the timer and, outside polling mode, does not restart it, so this
			// shows the new angles once, one interval later.
			myTimer.Start();
		}

		//The main control for sending/receiving strings and such ...
		private void DataReceived(object sender, SerialDataReceivedEventArgs e)
		{

			// SerialPort raises DataReceived on a worker thread, so this only stores the parsed
			// text; the displays are written by timer_Tick on the UI thread.
			if (rbPMode.Checked)
			{
				ReadAngles (ref xangle, ref yangle, ref x_angle_text, ref y_angle_text, error);
			}

		}

		public void timer_Tick (object sender, System.EventArgs e)
		{
			// Stopping first makes each tick a single shot; only polling mode turns the timer back
			// on, giving a refresh every 40 ms.
			myTimer.Stop();

			txtXDisplay.Text = x_angle_text;
			txtYDisplay.Text = y_angle_text;
			
			if (rbPMode.Checked)
			{
				//If in "polling" mode, ask for buffer data aggressively
				myTimer.Enabled = true;
			}
			else
			{
				exitFlag = true;
			}

		}

		/// <summary>
		/// Opens two documents in turn with the system's default handler for their addresses.
		/// </summary>
		private void linkDatasheets_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			//open a webpage
			Process.Start("http://www.inclinometers.example/PDF_Documents/LORMERIA_Digital-Inclinometer.pdf");
			Process.Start("http://www.inclinometers.example/PDF_Documents/LORMERIA_Manual.PDF");
		}

		private void linkWebsite_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			//open a webpage
			Process.Start("http://www.inclinometers.example/");
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			//specify settings in folder browser dialog
			browserLogging.ShowDialog();//show folder browser dialog
			// The dialog's result is not checked; the box is filled from SelectedPath whether the
			// user confirmed or cancelled.
			txtLoggingPath.Text = browserLogging.SelectedPath;//show the selected path
		}

		private void btnStart_Click(object sender, System.EventArgs e)
		{
			FolderPath = txtLoggingPath.Text;

			//if a folder had been specified for saving the Excel file
			if (FolderPath != "")
			{
				// The text is parsed with the current culture's number format and read as seconds.
				// For example "0.1" gives 100 ms and is accepted, "0.05" gives 50 and "abc" gives
				// 0, both rejected, and "1800" gives 1,800,000 and is accepted.
				double Interval;

				//change string to variable
				if (double.TryParse(txtInterval.Text, out Interval))
					Interval = Interval * 1000;//convert the seconds to milliseconds
				else
					Interval = 0;

				//make sure the entered value is within range (equivalent to 0.1-1800 s)
				if ((Interval >= 100) && (Interval <= 1800000))//range is 100-1800000 milliseconds
				{
					// Mode and folder are locked while logging; Stop unlocks them.
					rbCMode.Enabled = false;
					rbPMode.Enabled = false;
					cmdCall.Enabled = false;
					btnBrowse.Enabled = false;
					txtLoggingPath.Enabled = false;
					Logging = true;

					// Logging reads the text that polling mode keeps current, so the mode is
					// forced to polling.
					rbPMode.Checked = true;

					myTimer.Interval = 40;
					exitFlag = false;

					datalast = "";
					datacheck = "";

					//Text file to save data
					// "-" stands in for "/" and ":", which Windows file names cannot hold. Two
					// starts within the same second give the same name, and WriteAllText
					// overwrites that file.
					string time = DateTime.Now.ToString("dd-MM-yyyy H-mm-ss");
					string FullPath = FolderPath + @"\LORMERIA Data " + time + ".csv";

					Path = FullPath;	//Very important to separate this

					//Create the .csv file in the folder just specified
					System.IO.File.WriteAllText(FullPath, "Time & Date, Interval (s), X-Angle, Y-Angle \n");
					this.Text = "LORMERIA Demo  --  Logging Data";//add to "Form1" text

					// The cast truncates, so 0.1505 s becomes 150 ms; the first row is written one
					// interval after Start.
					LogTimer.Interval = (int)Interval;
					LogTimer.Enabled = true;
					LogTimer.Start();

					myTimer.Start();
				}
				else
				{
					MessageBox.Show("Please enter a valid interval", "Error", MessageBoxButtons.OK);
				}
			}
			//show error message
			else
			{
				MessageBox.Show("Please specify a folder", "Error", MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// The timer is stopped while the row is written and re-enabled at the end, so rows follow
		/// about one interval apart plus the time the write takes.
		/// </summary>
		private void LogTimer_Tick(object sender, System.EventArgs e)
		{
			//perform the time sensitive code in here

			LogTimer.Stop();

			string timestamp;
			timestamp = DateTime.Now.ToString("dd/MM/yyyy H:mm:ss.fff, ");
			double Interval;
			Interval = LogTimer.Interval / 1000.0;//convert to sec

			//Variable containing the data to be saved
			data = timestamp + Interval.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", " + x_angle_text + ", " + y_angle_text + "\n";

			if (checkChange.Checked)
			{
				//A new entry is written if the angle changed
				datacheck = x_angle_text + y_angle_text;

				// With readings "12.34" and "-05.67" the check is "12.34-05.67"; an identical pair
				// on the next tick writes nothing. If both texts are still null the check is "",
				// which equals the reset datalast, so no row is written.
				if (!datacheck.Equals(datalast))
				{
					//Save data to Excel
					System.IO.File.AppendAllText(Path, data);

					datalast = x_angle_text + y_angle_text;
				}

			}
			
			else
			{
				//Save data to Excel
				System.IO.File.AppendAllText(Path, data);
			}
			

			Logging = true; // To let it loop

			if (Logging)
			{
				//loop start
				LogTimer.Enabled = true;
			}

		}

		/// <summary>
		/// Disabling LogTimer ends the rows; the file keeps what was written. myTimer is left
		/// alone, so the displays keep updating in polling mode. Close COM also calls this.
		/// </summary>
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			rbCMode.Enabled = true;
			rbPMode.Enabled = true;
			btnBrowse.Enabled = true;
			txtLoggingPath.Enabled = true;
			Logging = false;

			LogTimer.Enabled = false;
			this.Text = "LORMERIA Demo";
		}

		/// <summary>
		/// Enter applies a valid interval to LogTimer at once, even during a run. An invalid entry
		/// is replaced by the timer's current interval in seconds, e.g. 250 ms shows "0.25". Other
		/// keys are not filtered.
		/// </summary>
		private void txtInterval_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			//Enter key pressed in textbox
			if (e.KeyChar == (char)Keys.Enter)
			{
				double varInterval;

				//change string to variable
				if (double.TryParse(txtInterval.Text, out varInterval))
					varInterval = varInterval * 1000;
				else
					varInterval = 0;

				//make sure the entered value is within range (equivalent to 0.1-1800 s)
				if ((varInterval >= 100) && (varInterval <= 1800000))//range is 100-1800000 milliseconds
				{
					//set the timer's speed if in range
					LogTimer.Interval = (int)varInterval;

				}
				//set default speed if not in range
				else
				{
					double Interval;

					//change variable to string
					Interval = LogTimer.Interval / 1000.0;//convert to sec
					txtInterval.Text = Convert.ToString(Interval);
				}

				
			}
		}

		/// <summary>
		/// Only the request is written; the caller reads the reply. The ID is sent as typed, with
		/// no check of its form.
		/// </summary>
		private static void AskAngles(string ID) 
		{	
			//To Ask for angles after recording control codes
			// WriteLine appends SerialPort.NewLine, so ID "00" sends "CALL00" followed by the line
			// ending.
			mySerialPort.WriteLine("CALL" + ID);

		}

		/// <summary>
		/// ReadLine waits for SerialPort.NewLine and throws TimeoutException after ReadTimeout. For
		/// "+12.34,-05.67\r", Trim removes the '\r', Split gives two fields, and they parse to
		/// 12.34 and -5.67. The error parameter is not read here.
		/// </summary>
		private static void ReadAngles(ref double xangle, ref double yangle, ref string x_angle_text, ref string y_angle_text, int error)
		{
			//A reading is one line "<x>,<y>", e.g. "+12.34,-05.67"
			string[] angles = mySerialPort.ReadLine().Trim().Split(',');
			double x;
			double y;

			System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;

			//a line that isn't a reading leaves the angles as they were
			if ((angles.Length == 2) && double.TryParse(angles[0], System.Globalization.NumberStyles.Float, invariant, out x)
				&& double.TryParse(angles[1], System.Globalization.NumberStyles.Float, invariant, out y))
			{
				xangle = x;
				yangle = y;

				//formatted like the displays, so -5.67 shows as -05.67
				x_angle_text = x.ToString("00.00", invariant);
				// The "00.00" pattern rounds to two decimals, so 123.456 becomes "123.46".
				y_angle_text = y.ToString("00.00", invariant);
			}
		}


	}


}
