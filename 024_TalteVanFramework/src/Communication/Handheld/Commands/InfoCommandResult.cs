namespace TalteVan.Framework.Communication.Handheld.Commands
{
	/// <summary>Encapsualtes the results from the info command returned from a flow tracker.</summary>
	public class InfoCommandResult
	{
		/// <summary>The properties.</summary>
		public string ApplicationId { get; private set; }
		/// <summary>
		/// Each property is set only by the constructor.
		/// </summary>
		public int ProtocolVersion { get; private set; }
		public string DeviceSerialNumber { get; private set; }
		public string DeviceFirmwareVersion { get; private set; }
		public string OperatingSystem { get; private set; }
		public string CpuSerialNumber { get; private set; }

		/// <summary>True ApplicationId is FlowTracker2 or FlowTracker2-Loader.</summary>
		public bool IsFlowTracker2ApplicationOrLoader
		{
			get { return ApplicationId == "FlowTracker2" || ApplicationId == "FlowTracker2-Loader"; }
		}

		/// <summary>True if is FlowTracker2-Loader, or if FlowTracker2 with first digit of version number '0.'</summary>
		public bool IsLoader
		{
			// A FlowTracker2 reporting a firmware version that starts with "0." is treated as a
			// loader. A null firmware version would throw here for that application id.
			get { return ApplicationId == "FlowTracker2-Loader" || (ApplicationId == "FlowTracker2" && DeviceFirmwareVersion.StartsWith("0.")); }
		}

		/// <summary>
		/// Initialize the results (just sets properties on this object).
		/// </summary>
		public InfoCommandResult(string applicationId, string deviceSerialNumber, string deviceFirmwareVersion, int protocolVersion, string operatingSystem, string cpuSerialNumber)
		{
			ApplicationId = applicationId;
			ProtocolVersion = protocolVersion;
			DeviceSerialNumber = deviceSerialNumber;
			DeviceFirmwareVersion = deviceFirmwareVersion;
			OperatingSystem = operatingSystem;
			CpuSerialNumber = cpuSerialNumber;
		}
	}
}
