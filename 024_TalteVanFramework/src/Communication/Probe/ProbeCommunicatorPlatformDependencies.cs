using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CALDAREX;
using CALDAREX.IO;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Globals.HardwareLibraryMappings;

namespace TalteVan.Framework.Communication.Probe
{
	/// <summary>
	/// Implementation of IProbeCommunicatorPlatform that is used with desktop platform and optionally for testing purposes in lab,
	/// and (made with the CPU speed driver) by the handheld program.
	/// </summary>
	public class ProbeCommunicatorPlatformDependencies : IProbeCommunicatorPlatformDependencies
	{
		#region Constructors

		/// <summary>Prep for communications.</summary>
		/// <param name="comPortNumber">Com port number the probe is attached to.</param>
		/// <param name="probeAdvFirmwareFile">Probe ADV firmware file path.</param>
		/// <param name="driverMessageCallback">Callback when driver sends message.</param>
		public ProbeCommunicatorPlatformDependencies(int comPortNumber, string probeAdvFirmwareFile, Action<string, int> driverMessageCallback)
		{
			_comPortNumber = comPortNumber;
			_probeAdvFirmwareFile = probeAdvFirmwareFile;
			_driverMessageCallback = driverMessageCallback;
		}

		/// <summary>Prep for communications from the handheld program: the probe is powered, opened and reported on through
		/// the handheld's hardware, and its firmware comes with the program (ProbeFirmware folder). In desktop mode the
		/// probe is reached through the serial port the TALTEVAN_PROBE_PORT environment variable names.</summary>
		/// <param name="cpuSpeedDriver">Driver that keeps the CPU fast while the probe is in use.</param>
		public ProbeCommunicatorPlatformDependencies(CpuSpeedDriver cpuSpeedDriver)
		{
			_cpuSpeedDriver = cpuSpeedDriver;
		}

		#endregion

		#region IProbeCommunicatorPlatformDependencies

		/// <summary>
		/// True if running on a desktop with fixed processing power, so probe speed control can be skipped. Always true here.
		/// </summary>
		public bool IsRunningOnDesktop
		{
			get { return _cpuSpeedDriver == null || GlobalConstants.IsRunningOnDesktop; }
		}

		/// <summary>
		/// True if lab build of the software is being used with an ADV probe. Always true here.
		/// </summary>
		public bool IsLabAdv
		{
			get { return _cpuSpeedDriver == null; }
		}

		/// <summary>
		/// Turn on/off driver probe CPU speed control (on/off).
		/// On desktop this does nothing.
		/// </summary>
		/// <param name="probeOn">True to turn on.</param>
		public void CpuSpeedDriverProbeClient(bool probeOn)
		{
			// Desktop PC
			if (_cpuSpeedDriver == null) return;
			if (probeOn)
				_cpuSpeedDriver.ClientOn(CpuSpeedDriverClient.Probe);
			else
				_cpuSpeedDriver.ClientOff(CpuSpeedDriverClient.Probe);
		}

		/// <summary>
		/// Close the port.
		/// </summary>
		/// <param name="port">Port to close.</param>
		public void ClosePort(ICommunicationStreamRS232 port)
		{
			if (_cpuSpeedDriver != null)
			{
				GlobalHardwareControl.ClosePort(port);
				return;
			}

			// Verify port is right object type
			var comPort = port as ComPort;
			// Only ComPort instances, which are what OpenProbePort returns, can be closed here;
			// any other stream type throws.
			if (comPort == null)
			{
				throw new IOException("Unknown ICommunicationStreamRS232 type");
			}

			// Close
			comPort.Close();
		}

		/// <summary>
		/// Send a system notification message.
		/// </summary>
		/// <param name="message">Message text.</param>
		public void SendSystemNotification(string message)
		{
			// PC default
			SendSystemNotification(message, 3000);
		}

		/// <summary>
		/// Send a system notification message.
		/// </summary>
		/// <param name="message">Message text.</param>
		/// <param name="timeout">Milliseconds for message, can be ignored.</param>
		public void SendSystemNotification(string message, int timeout)
		{
			if (_cpuSpeedDriver != null)
			{
				GlobalHardwareControl.SendSystemNotification(message, timeout);
				return;
			}
			// The callback is not checked for null, so this throws if none was supplied to the
			// constructor.
			_driverMessageCallback(message, timeout);
		}

		/// <summary>
		/// Keep the most recent probe info for crash reports.
		/// On desktop this does nothing.
		/// </summary>
		/// <param name="info">Info to pass along for crashes.</param>
		public void SetMostRecentProbeInfoForCrashReportingPurposes(string info)
		{
		}

		/// <summary>
		/// Optional. Outlet powered probe endpoint.
		/// On desktop this does nothing.
		/// </summary>
		public void ProbePowerOn()
		{
			if (_cpuSpeedDriver != null) GlobalHardwareControl.ProbePowerOn();
		}

		/// <summary>
		/// Optional. Outlet powered probe endpoint.
		/// On desktop this does nothing.
		/// </summary>
		public void ProbePowerOff()
		{
			if (_cpuSpeedDriver != null) GlobalHardwareControl.ProbePowerOff();
		}

		/// <summary>
		/// Optional. True if a probe is attached.
		/// This is always true on desktop.
		/// </summary>
		/// <returns>True if attached.</returns>
		public bool CheckProbeAttached()
		{
			return _cpuSpeedDriver == null || GlobalHardwareControl.CheckProbeAttached();
		}

		/// <summary>
		/// Create a stream for communicating with the probe.
		/// </summary>
		/// <returns>New communication port object.</returns>
		public ICommunicationStreamRS232 OpenProbePort()
		{
			if (_cpuSpeedDriver != null && !GlobalConstants.IsRunningOnDesktop)
				return HardwareBridge.MainboardOpenAdvPort();

			var portName = _cpuSpeedDriver == null
				? "COM" + _comPortNumber.ToString(NumberFormatInfo.InvariantInfo)
				: Environment.GetEnvironmentVariable("TALTEVAN_PROBE_PORT");
			if (string.IsNullOrEmpty(portName))
				throw new IOException("No probe port configured (TALTEVAN_PROBE_PORT)");
			// The probe port runs at 230400 baud, unlike the handheld serial link at 115200.
			var comPort = new ComPort { BaudRate = 230400 };
			// The port name is built with the invariant culture, so a port number of 3 always
			// gives "COM3".
			var success = comPort.Open(portName);
			if (!success)
			{
				// A port that failed to open is disposed before throwing, so the caller gets
				// either an open port or an exception.
				comPort.Dispose();
				throw new IOException("Cannot open serial port");
			}
			return comPort;
		}

		/// <summary>
		/// Optional. Whether probe diagnostics are enabled. Always false here.
		/// </summary>
		/// <returns>True if enabled.</returns>
		public bool GetEnableDiagnostics()
		{
			return _cpuSpeedDriver != null && FrameworkSettings.EnableDiagnostics;
		}

		/// <summary>
		/// Path to the probe firmware file.
		/// </summary>
		/// <returns>Probe firmware file path.</returns>
		public string GetProbeFirmwarePath()
		{
			if (_cpuSpeedDriver == null)
				return _probeAdvFirmwareFile;

			// The handheld firmware installs the probe firmware ("v" and its version) next to the
			// program; the last name in order is used.
			var folder = Path.Combine(GlobalConstants.ApplicationExeFolder, "ProbeFirmware");
			return Directory.Exists(folder) ? Directory.GetFiles(folder, "v*").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).LastOrDefault() : null;
		}

		#endregion

		#region Member variables

		private readonly int _comPortNumber;
		private readonly string _probeAdvFirmwareFile;
		private readonly Action<string, int> _driverMessageCallback;
		private readonly CpuSpeedDriver _cpuSpeedDriver;

		#endregion
	}
}
