using System;
using System.Globalization;
using System.IO;
using CALDAREX;

namespace TalteVan.Framework.Communication.Probe
{
	/// <summary>
	/// Implementation of IProbeCommunicatorPlatform that is used with desktop platform and optionally for testing purposes in lab.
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

		#endregion

		#region IProbeCommunicatorPlatformDependencies

		/// <summary>
		/// True if running on a desktop with fixed processing power, so probe speed control can be skipped. Always true here.
		/// </summary>
		public bool IsRunningOnDesktop
		{
			get { return true; }
		}

		/// <summary>
		/// True if lab build of the software is being used with an ADV probe. Always true here.
		/// </summary>
		public bool IsLabAdv
		{
			get { return true; }
		}

		/// <summary>
		/// Turn on/off driver probe CPU speed control (on/off).
		/// On desktop this does nothing.
		/// </summary>
		/// <param name="probeOn">True to turn on.</param>
		public void CpuSpeedDriverProbeClient(bool probeOn)
		{
			// Desktop PC
		}

		/// <summary>
		/// Close the port.
		/// </summary>
		/// <param name="port">Port to close.</param>
		public void ClosePort(ICommunicationStreamRS232 port)
		{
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
		}

		/// <summary>
		/// Optional. Outlet powered probe endpoint.
		/// On desktop this does nothing.
		/// </summary>
		public void ProbePowerOff()
		{
		}

		/// <summary>
		/// Optional. True if a probe is attached.
		/// This is always true on desktop.
		/// </summary>
		/// <returns>True if attached.</returns>
		public bool CheckProbeAttached()
		{
			return true;
		}

		/// <summary>
		/// Create a stream for communicating with the probe.
		/// </summary>
		/// <returns>New communication port object.</returns>
		public ICommunicationStreamRS232 OpenProbePort()
		{
			// The probe port runs at 230400 baud, unlike the handheld serial link at 115200.
			var comPort = new ComPort { BaudRate = 230400 };
			// The port name is built with the invariant culture, so a port number of 3 always
			// gives "COM3".
			var success = comPort.Open("COM" + _comPortNumber.ToString(NumberFormatInfo.InvariantInfo));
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
			return false;
		}

		/// <summary>
		/// Path to the probe firmware file.
		/// </summary>
		/// <returns>Probe firmware file path.</returns>
		public string GetProbeFirmwarePath()
		{
			return _probeAdvFirmwareFile;
		}

		#endregion

		#region Member variables

		private readonly int _comPortNumber;
		private readonly string _probeAdvFirmwareFile;
		private readonly Action<string, int> _driverMessageCallback;

		#endregion
	}
}
