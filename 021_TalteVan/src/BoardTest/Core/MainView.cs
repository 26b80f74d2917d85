/*
 * A sequential board-test station: a full-screen form that runs a fixed list of hardware checks
 * and records an accept or reject verdict for each. Operator input arrives either as key presses
 * on the form or as characters read from a serial port by a background thread. Both paths feed the
 * same key handler, which moves through the tests in order. Every status line is shown on screen,
 * appended with a UTC timestamp to an in-memory log, and echoed to the serial port. Tests run on
 * the UI thread and block it until they finish.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CALDAREX;
using CALDAREX.IO;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Globals.Common;
using TalteVan.Globals.HardwareLibraryMappings;
using TalteVan.Loader;
using TalteVan.UI.Tools;

namespace TalteVan.BoardTest.Core
{
	internal sealed class MainView : Form
	{
		private readonly Label _infoLabel;
		/// <summary>
		/// True once the current test has run and a verdict (accept, reject or repeat) is awaited;
		/// false while the test is waiting to be started or skipped.
		/// </summary>
		private bool _currentTestCompleted;
		private readonly List<Test> _tests;
		private readonly NativeSerialPortTextCommunicator _serialPort;
		private readonly PowerModuleAndGpsDriver _powerModuleAndGpsDriver;
		/// <summary>
		/// -1 means the first key press has not yet arrived; any non-'Q' key at that point moves to
		/// index 0.
		/// </summary>
		private int _currentTestIndex = -1;
		private readonly StringBuilder _textLogger = new StringBuilder();

		public MainView()
		{
			// Fixture mode is chosen when the executable's folder path contains the upper-case
			// text "USB HD". It adds the registry, SD card, Bluetooth and installation steps.
			var isFixture = GlobalConstants.ApplicationExeFolder.ToUpperInvariant().Contains("USB HD");

			_powerModuleAndGpsDriver = new PowerModuleAndGpsDriver();
			_serialPort = new NativeSerialPortTextCommunicator(HardwareBridge.MainboardOpenAdvPort());

			BackColor = Color.Black;
			ForeColor = Color.White;
			Controls.Add(_infoLabel = new Label
			{
				Bounds = new Rectangle(10, 10, 300, 220),
				TextAlign = ContentAlignment.MiddleCenter,
				Font = new Font("Arial", 20, FontStyle.Regular),
				ForeColor = this.ForeColor,
				BackColor = this.BackColor,
			});

			// List order is the run order. Tests constructed with true as the second argument run
			// as soon as they become current, without waiting for 'S'.
			_tests = new List<Test>();
			_tests.Add(new Test("Get Serial Number", true, GetToradexInfo));
			if (isFixture)
			{
				_tests.Add(new Test("Registry Setup", false, RegistrySetup));
				_tests.Add(new Test("Format SD Card", false, FormatSecureDigitalCard));
				_tests.Add(new Test("Bluetooth Test", false, BluetoothTest));
			}
			_tests.Add(new Test("Screen Test", false, ScreenTest));
			_tests.Add(new Test("Screen Brightness High", true, () => BrightnessTestNew(ScreenBrightness.Maximum, Color.White)));
			_tests.Add(new Test("Screen Brightness Medium", true, () => BrightnessTestNew(ScreenBrightness.Medium, Color.White)));
			_tests.Add(new Test("Screen Brightness Low", true, () => BrightnessTestNew(ScreenBrightness.Minimum, Color.White)));
			// Repeats the maximum level with a black background, so full brightness is also judged
			// against a dark screen.
			_tests.Add(new Test("Screen Brightness High", true, () => BrightnessTestNew(ScreenBrightness.Maximum, Color.Black)));
			_tests.Add(new Test("Screen Alignment Test", true, ScreenAlignmentTest));
			// Battery and GPS tests are included only when the power module board is detected at
			// construction.
			if (_powerModuleAndGpsDriver.IsBoardPresent)
			{
				_tests.Add(new Test("Battery Reader Test", false, BatteryVoltageTest));
				_tests.Add(new Test("GPS Test", false, GpsTest));
			}
			_tests.Add(new Test("Keypad Test", false, KeypadTest));
			_tests.Add(new Test("Beeper Test", false, BeeperTest));
			if (isFixture)
			{
				_tests.Add(new Test("Run Installation", false, RunInstallation));
			}
			_tests.Add(new Test("Tests Completed", true, TestsDone));

			KeyPress += OnKeyPress;
			// Serial input is polled on a background thread and marshalled to the UI thread, so a
			// remote terminal can drive the same flow as the keyboard.
			new Thread(AutomaticInputProcessorHandler) { IsBackground = true }.Start();

			ShowText("");
			ShowText("---------------------------------------------------");
			ShowText("PowerMonitorBoard " + (_powerModuleAndGpsDriver.IsBoardPresent ? "detected" : "NOT DETECTED"));
			ShowText("");
			ShowText("Running in '" + (isFixture ? "On Fixture" : "Closed Unit") + "' mode");
			ShowText("");
			ShowText("Board Tests and Setup " + GlobalUtilities.GetBuildVersionAndDateString() + " - press a key to start");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Full screen and a hidden cursor leave only the test text and colours visible.
			FullScreen.StartFullScreen(this);
			Location = new Point(0, 0);
			Cursor.Hide();
		}

		/// <summary>
		/// Drives the state machine. 'Q' quits from any state, and lower-case keys are treated the
		/// same as upper-case. Before a test runs, 'S' runs it and 'P' skips it without a verdict.
		/// After it runs, 'A' or 'R' records the verdict and advances, and space returns to the
		/// pre-run state.
		/// </summary>
		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
			var key = e.KeyChar.ToUpperInvariant();

			if (key == 'Q')
			{
				ShowText("QUIT");
				Application.Exit();
			}
			else if (_currentTestIndex < 0)
			{
				// Any key other than 'Q' starts the sequence at index 0.
				_currentTestIndex++;
				_currentTestCompleted = false;
				UpdateTestMessage();
			}
			else if (_currentTestCompleted && key == ' ')
			{
				ShowText("REPEAT");
				_currentTestCompleted = false;
				UpdateTestMessage();
			}
			else if (_currentTestCompleted && (key == 'A' || key == 'R'))
			{
				ShowText(key == 'A' ? "ACCEPT" : "REJECT");
				// Only accepted or rejected tests get a Passed value; skipped tests leave it
				// untouched.
				_tests[_currentTestIndex].Passed = key == 'A';
				_currentTestCompleted = false;
				_currentTestIndex++;
				UpdateTestMessage();
			}
			else if (!_currentTestCompleted && key == 'P')
			{
				ShowText("SKIP");
				_currentTestIndex++;
				UpdateTestMessage();
			}
			else if (!_currentTestCompleted && key == 'S')
			{
				// Run blocks the UI thread until the test returns. Serial input waits in Invoke
				// meanwhile, and form key presses are handled only afterwards.
				_tests[_currentTestIndex].Run();
				_currentTestCompleted = true;
				UpdateTestMessage();
			}
		}

		/// <summary>
		/// Prompts for the current state. For an auto-start test it calls the handler with 'S'
		/// directly. That runs the test and re-enters this method with _currentTestCompleted set,
		/// so the accept/reject prompt follows straight away.
		/// </summary>
		private void UpdateTestMessage()
		{
			if (_currentTestCompleted)
			{
				ShowText("'A' - accept, 'R' - reject, <space> - repeat, 'Q' - quit");
			}
			else
			{
				ShowText("\r\n");
				if (_tests[_currentTestIndex].AutoStart)
				{
					// Form.OnKeyPress raises the KeyPress event, which reaches the handler
					// subscribed in the constructor.
					OnKeyPress(new KeyPressEventArgs('S'));
				}
				else
				{
					ShowText(_tests[_currentTestIndex].Name + " (press 'S' to start, 'P' to skip or 'Q' to quit)");
				}
			}
		}

		/// <summary>
		/// null hides the label but still repaints. "\r\n" writes a blank line to the log and
		/// serial port and returns without repainting. Any other text is shown trimmed and logged
		/// untrimmed with an "HH:mm:ss.fff" UTC prefix.
		/// </summary>
		private void ShowText(string text)
		{
			if (text == null)
			{
				_infoLabel.Visible = false;
			}
			else if (text == "\r\n")
			{
				_textLogger.AppendLine();
				_serialPort.WriteLine("");
				return;
			}
			else
			{
				_infoLabel.Visible = true;
                _infoLabel.Text = text.Trim();
				var loggedText = DateTime.UtcNow.ToString("HH:mm:ss.fff");
				_textLogger.AppendLine(loggedText + ": " + text);
				_serialPort.WriteLine(loggedText + ": " + text);
			}
			// Refresh repaints immediately, because callers often keep the UI thread busy right
			// after showing text.
			Refresh();
		}

		/// <summary>
		/// Hides the label and cycles red, green, blue and white, one second each, three times:
		/// about twelve seconds of blocking.
		/// </summary>
		private void ScreenTest()
		{
			try
			{
				ShowText(null);
				for (int n = 0; n < 3; n++)
				{
					BackColor = Color.FromArgb(0xff, 0, 0);
					Refresh();
					Thread.Sleep(1000);
					BackColor = Color.FromArgb(0, 0xff, 0);
					Refresh();
					Thread.Sleep(1000);
					BackColor = Color.FromArgb(0, 0, 0xff);
					Refresh();
					Thread.Sleep(1000);
					BackColor = Color.FromArgb(0xff, 0xff, 0xff);
					Refresh();
					Thread.Sleep(1000);
				}
			}
			finally
			{
				// Black is restored even if the loop throws.
				BackColor = Color.Black;
			}
		}

		private void ScreenAlignmentTest()
		{
			// Four 1-pixel white panels trace the edges of a 320×240 area starting at the top-left
			// corner.
			ShowText("Verify that the white frame is visible");
			Controls.Add(new Panel { Location = new Point(0, 0), Size = new Size(1, 240), BackColor = Color.White });
			Controls.Add(new Panel { Location = new Point(319, 0), Size = new Size(1, 240), BackColor = Color.White });
			Controls.Add(new Panel { Location = new Point(0, 0), Size = new Size(320, 1), BackColor = Color.White });
			Controls.Add(new Panel { Location = new Point(0, 239), Size = new Size(320, 1), BackColor = Color.White });
		}

		public void GpsTest()
		{
			ShowText("Powering ON the GPS");

			_powerModuleAndGpsDriver.EnsureGpsPowerProperlyConfigured();

			try
			{
				string prevUpdate = null;
				// Counts i from 15 down to 0, giving 16 one-second updates.
				for (int i = 15; i >= 0; i--)
				{
					// This repaints the form so the screen keeps updating while the loop holds the
					// UI thread.
					Refresh();
					Thread.Sleep(1000);
					var nmea = _powerModuleAndGpsDriver.DiagnosticsGpsMessage;
					// The message is shown only when it differs from the previous reading;
					// otherwise just the countdown appears. For example, two equal readings
					// display as " (time left: 14 sec)".
					ShowText((prevUpdate == nmea ? "" : nmea) + " (time left: " + i + " sec)");
					prevUpdate = nmea;
				}
			}
			finally
			{
				// The GPS is powered off even if reading or display throws.
				_powerModuleAndGpsDriver.ForceGpsPowerOff();
			}
		}

		public void KeypadTest()
		{
			using (var keypadDriver = new KeypadDriver())
			{
				// Each prompt polls every 50 ms until the most recent key-down matches. Keys must
				// be pressed in the listed order, and pressing another key only overwrites
				// lastKey.
				KeypadKey lastKey = KeypadKey.Undefined;

				keypadDriver.KeyEvent += (s, e) =>
				{
					if (e.State == KeypadKeyState.Down)
					{
						lastKey = e.Key;
					}
				};
				// A power-button release is mapped to PowerShort, so the power button joins the
				// same polling scheme as keypad keys.
				_powerModuleAndGpsDriver.PowerButtonUpEvent += (sender, args) => lastKey = KeypadKey.PowerShort;

				ShowText("Press 'Soft Left'");
				while (lastKey != KeypadKey.SoftLeft) Thread.Sleep(50);

				ShowText("Press 'Up'");
				while (lastKey != KeypadKey.ArrowUp) Thread.Sleep(50);

				ShowText("Press 'Soft Right'");
				while (lastKey != KeypadKey.SoftRight) Thread.Sleep(50);

				ShowText("Press 'Left'");
				while (lastKey != KeypadKey.ArrowLeft) Thread.Sleep(50);

				ShowText("Press 'Select'");
				while (lastKey != KeypadKey.Select) Thread.Sleep(50);

				ShowText("Press 'Right'");
				while (lastKey != KeypadKey.ArrowRight) Thread.Sleep(50);

				ShowText("Press 'Brightness'");
				while (lastKey != KeypadKey.Brightness) Thread.Sleep(50);

				ShowText("Press 'Down'");
				while (lastKey != KeypadKey.ArrowDown) Thread.Sleep(50);

				// Without the power board there is no power-button event, so that step is left
				// out.
				if (_powerModuleAndGpsDriver.IsBoardPresent)
				{
					ShowText("Press the 'Power Button'");
					while (lastKey != KeypadKey.PowerShort) Thread.Sleep(50);
				}

				ShowText("Press '1'");
				while (lastKey != KeypadKey.Numeric1) Thread.Sleep(50);

				ShowText("Press '2'");
				while (lastKey != KeypadKey.Numeric2) Thread.Sleep(50);

				ShowText("Press '3'");
				while (lastKey != KeypadKey.Numeric3) Thread.Sleep(50);

				ShowText("Press '4'");
				while (lastKey != KeypadKey.Numeric4) Thread.Sleep(50);

				ShowText("Press '5'");
				while (lastKey != KeypadKey.Numeric5) Thread.Sleep(50);

				ShowText("Press '6'");
				while (lastKey != KeypadKey.Numeric6) Thread.Sleep(50);

				ShowText("Press '7'");
				while (lastKey != KeypadKey.Numeric7) Thread.Sleep(50);

				ShowText("Press '8'");
				while (lastKey != KeypadKey.Numeric8) Thread.Sleep(50);

				ShowText("Press '9'");
				while (lastKey != KeypadKey.Numeric9) Thread.Sleep(50);

				ShowText("Press '0'");
				while (lastKey != KeypadKey.Numeric0) Thread.Sleep(50);

				ShowText("Press '.'");
				while (lastKey != KeypadKey.Decimal) Thread.Sleep(50);

				ShowText("Press 'Backspace/Delete'");
				while (lastKey != KeypadKey.Backspace) Thread.Sleep(50);
			}
		}

		public void BeeperTest()
		{
			// Six beeps two seconds apart, with the countdown shown as i * 2: 10, 8, 6, 4, 2, 0.
			for (var i = 5; i >= 0; i--)
			{
				ShowText("(time left: " + (i * 2) + " sec)");
				HardwareBridge.MainboardBeep(2000, 300);
				Thread.Sleep(2000);
			}
		}

		public void BatteryVoltageTest()
		{
			// Enables fast battery updates, then waits 1.5 s before the first of six readings one
			// second apart.
			_powerModuleAndGpsDriver.BatteryLevelFastUpdate = true;
			Thread.Sleep(1500);
			for (var i = 5; i >= 0; i--)
			{
				var stateText = "";
				try
				{
					// Millivolts are converted to volts with three decimals, so 3712 shows as
					// "3.712". A read failure shows the exception message and the loop continues.
					var voltage = _powerModuleAndGpsDriver.BatteryLevelMillivolts / 1000.0;
					stateText = voltage.ToString("F3");
				}
				catch (Exception ex)
				{
					stateText = "Battery read error " + ex.Message;
				}
				ShowText(stateText + " (time left: " + i + " sec)");
				Thread.Sleep(1000);
			}
		}

		public void BluetoothTest()
		{
			ShowText("Bluetooth configuration (please wait - may take up to a minute)");

			ICommunicationStreamRS232 port;
			try
			{
				HardwareBridge.MainboardPowerBluetooth = true;
				port = HardwareBridge.MainboardOpenBluetoothPort();
				// Opening and closing the port first checks that the port can be opened before
				// configuration is attempted.
				GlobalHardwareControl.ClosePort(port);
			}
			catch
			{
				ShowText(@"Bluetooth failure (cannot open serial port)");
				return;
			}

			var random = new Random();
			// A random suffix from 0 to 999999 yields names such as "TEMP_42".
			var bluetoothName = "TEMP_" + random.Next(0, 1000000).ToString(NumberFormatInfo.InvariantInfo);
			if (!GlobalHardwareControl.BluetoothInitialCheckAndConfiguration(bluetoothName))
			{
				ShowText(@"Bluetooth failure (cannot configure BT settings)");
				return;
			}

			try
			{
				HardwareBridge.MainboardPowerBluetooth = true;
				port = HardwareBridge.MainboardOpenBluetoothPort();
			}
			catch
			{
				ShowText(@"Bluetooth failure (cannot open serial port after configuration)");
				return;
			}

			// Starts a background echo loop: whatever bytes are waiting are read and written
			// straight back, so a connected device sees its own data returned.
			new Thread(() =>
			{
				while (true)
				{
					if (port.BytesInReadBuffer == 0)
					{
						Thread.Sleep(10);
						continue;
					}

					var buffer = new byte[port.BytesInReadBuffer];
					port.ReadBuffer(buffer, 0, buffer.Length);
					port.WriteBuffer(buffer, 0, buffer.Length);
				}
			}) { IsBackground = true }.Start();

			ShowText("Bluetooth configuration success - the Bluetooth is now ON with name 'TalteVan:" + bluetoothName + "'");
		}

		public void BrightnessTestNew(ScreenBrightness brightness, Color backColor)
		{
			ShowText("ScreenBrightness: " + brightness);

			// Assigns the duty cycle reported for the level, divided by 655, to the LCD
			// brightness.
			HardwareBridge.MainboardLcdBrightness = (uint)brightness.GetDutyCycle() / 655;
			BackColor = backColor;
		}

		public void RegistrySetup()
		{
			ShowText("Checking the registry");

			if (!RegistryUpdater.ConfigureRegistryAndCheckRestartNeeded())
			{
				ShowText("Registry OK");
			}
			else
			{
				ShowText("Updating the registry - Please Wait");
				GlobalHardwareControl.FlushDisks();

				ShowText("Registry Updated - Please reboot");
				// After the registry changes, the flow blocks here indefinitely, so the operator
				// must reboot.
				while (true)
					Thread.Sleep(1000);
			}
		}

		public void GetToradexInfo()
		{
			var cpuSerialNumber = GlobalHardwareControl.GetCpuSerialNumber();
			ShowText("Toradex Serial Number: " + cpuSerialNumber);
		}

		public void RunInstallation()
		{
			ShowText("Installation started - please wait");
			try
			{
				// Installs from the apps folder on the USB drive. Any exception becomes an
				// on-screen error rather than stopping the run.
				Installer.PerformInitialInstallation(@"/USB HD/Apps", true);
				ShowText("Installation successful");
			}
			catch (Exception ex)
			{
				ShowText("Installation error: " + ex.Message);
			}
		}

		public void FormatSecureDigitalCard()
		{
			ShowText("SD card format started - please wait");
			string failureString = null;
			// FormatStorageDrive returns null on success and a failure description otherwise.
			if ((failureString = GlobalHardwareControl.FormatStorageDrive()) == null)
			{
				ShowText("SD card format successful");
			}
			else
			{
				ShowText("SD card format error: " + failureString);
			}
		}

		public void TestsDone()
		{
			if (_powerModuleAndGpsDriver.IsBoardPresent)
			{
				ShowText("Tests Completed. Please reboot.");
			}
			else
			{
				ShowText("Flushing buffers - please wait");
				GlobalHardwareControl.FlushDisks();
				ShowText("Tests Completed. To load FT2 (if installed correctly) - remove the USB Drive and reboot.");
			}
			// Never returns. Each time the box is dismissed it is shown again, so no further input
			// is handled after the final test.
			while (true)
				MessageBox.Show("Tests Completed");
		}

		/// <summary>
		/// Runs forever on the background thread started by the constructor. It polls the serial
		/// port every 250 ms while nothing has arrived.
		/// </summary>
		private void AutomaticInputProcessorHandler()
		{
			while (true)
			{
				try
				{
					var newData = _serialPort.ReadExisting();
					if (string.IsNullOrEmpty(newData))
					{
						Thread.Sleep(250);
						continue;
					}

					// Only the last character of each batch is used. For example, "AS" arriving
					// together is processed as 'S' alone.
					var key = newData.Last();

					// Invoke runs the handler on the UI thread and blocks this thread until the
					// handler, including any test it starts, returns.
					Invoke(new Action(() =>
					{
						OnKeyPress(new KeyPressEventArgs(key));
					}));
				}
				catch (TimeoutException)
				{ }
			}
		}
	}
}
