using System;
using System.Linq;
using CALDAREX.Yss;

namespace CALDAREX.Ycp
{
	/// <summary>
	/// System and instrument information, as returned by the struct commands "info" and "IdentificationInfo"
	/// </summary>
	public class YcpSystemInfo
	{
		/// <summary>
		/// Optional. Gets a family name for instruments. Maybe the empty string</summary>
		public string InstrumentFamily { get; internal set; } = "";
		/// <summary>
		/// Gets the instrument type, as 'SL-1500', 'PC-ADP' etc.</summary>
		public string InstrumentType { get; internal set; } = "";
		/// <summary>
		/// Gets the instrument hardware sub type, ex. 'ADP-DC-RS485'</summary>
		public string InstrumentSubType { get; internal set; } = "";
		/// <summary>
		/// Gets the instrument firmware version, in hundredths</summary>
		public ushort InstrumentVersion { get; internal set; }
		/// <summary>
		/// Gets an instrument friendly name used to identify instruments, like 'Late Creek 18', 'Bridge 4' etc.</summary>
		public string InstrumentFriendlyName { get; internal set; } = "";
		/// <summary>
		/// The serial number of the instrument</summary>
		public string SerialNumber { get; internal set; } = "";
		/// <summary>
		/// The services supported by this instruments</summary>
		public YcpServiceCode[] SupportedServices { get; internal set; } = new YcpServiceCode[] { };
		/// <summary>
		/// The condition of the sensors</summary>
		public YssStatus SensorStatus { get; internal set; }
		/// <summary>
		/// Gets the time the sensor configuration (setup) was last time written to</summary>
		public DateTime ConfigTime { get; internal set; } = DateTime.MinValue;
		/// <summary>
		/// Gets the system RTC time at the time the info packet was generated</summary>
		public DateTime SystemTime { get; internal set; } = DateTime.MinValue;
		/// <summary>
		/// Gets the build time of this firmware system</summary>
		public DateTime BuildTime { get; internal set; } = DateTime.MinValue;
		/// <summary>
		/// Gets the time of when the packet was read</summary>
		public DateTime ReadTime { get; internal set; } = DateTime.MinValue;
		/// <summary>
		/// Gets the difference between the local PC time at reading and the instrument RTC.
		/// Positive if the instrument clock is behind the local time</summary>
		public TimeSpan TimeDifference { get; internal set; } = TimeSpan.FromTicks(0);

		/// <summary>
		/// Returns true if the specified service code is supported by this instrument. The services supported by an instrument
		/// can be read from "info"
		/// </summary>
		public bool CheckIsServiceSupported(YcpServiceCode serviceCode)
		{
			foreach (var sup in SupportedServices)
				if (sup == serviceCode)
					return true;
			return false;
		}

		public override string ToString()
		{
			var s = $"{InstrumentType} {InstrumentSubType} SN={SerialNumber} FW={InstrumentVersion/100d:N2} TimeDiff={TimeDifference.TotalSeconds:N1}s {SensorStatus}";
			s +=  $"\n  Time: system={SystemTime:G} build={BuildTime:G} config={ConfigTime:G} read={ReadTime:G} ";
			return s;
		}

		public static YcpSystemInfo FromPacket(YcpPacket packet, YcpSystemInfo sysInfo = null)
		{
			// Subtype 2 is the older info layout. Trailing fields are read only when enough bytes
			// remain, so shorter packets leave those members unchanged.
			if (packet.type == (byte)YcpPacketType.SystemPacket && packet.SubType == 2)
			{
				/* peldetro:name=info
				peldetro:short=Instrument identification information
				peldetro:type=struct {
				instrument_hw_type:String[30]
				instrument_hw_version:UInt16
				serial_nr:String[6]
				crc:UInt32
				status:UInt16
				configWasSetupTime:Time32
				systemTime:Time32
				buildTime:Time32}
				*/
				// Note: this is compatible with old "info" structure, it just leaves new/uninnitialized member variables alone
				if (sysInfo == null)
					sysInfo = new YcpSystemInfo();
				sysInfo.ReadTime = packet.StartTime;
				sysInfo.InstrumentType = packet.Data.Read<string>();
				sysInfo.InstrumentVersion = packet.Data.Read<UInt16>();
				sysInfo.SerialNumber = packet.Data.Read<string>();
				// Skips the 4-byte crc field; its value is not kept.
				if (packet.Data.BytesLeft >= 4)
					packet.Data.Read<UInt32>();
				// 10 bytes here means a 2-byte status plus a 4-byte config time, with at least 4
				// bytes still left after them.
				if (packet.Data.BytesLeft >= 10)
				{
					sysInfo.SensorStatus = (YssStatus)packet.Data.Read<UInt16>();
					sysInfo.ConfigTime = packet.Data.Read<DateTime>();
				}
				// 12 bytes covers the three Time32 fields.
				if (packet.Data.BytesLeft >= 12)
				{
					sysInfo.SystemTime = packet.Data.Read<DateTime>();
					sysInfo.BuildTime = packet.Data.ReadTime32();
					// Positive when the instrument clock is behind the PC. For example, read at
					// 12:00:05 with instrument time 12:00:00 gives +5 s.
					sysInfo.TimeDifference = sysInfo.ReadTime - sysInfo.SystemTime;
				}

				return sysInfo;
			}

			if (packet.type == (byte)YcpPacketType.SystemPacket && packet.SubType == 4)
			{
				/*
				peldetro:name=IdentificationInfo
				peldetro:short=New type of system and instrument information
				peldetro:type=struct {
				instrumentFamily:String[30]
				instrumentType:String[30]
				instrumentSubType:String[30]
				instrumentFriendlyName:String[60]
				serialNumber:String[12]
				instrumentVersion:UInt16}
				*/
				if (sysInfo == null)
					sysInfo = new YcpSystemInfo();
				sysInfo.InstrumentFamily = packet.Data.Read<string>();
				sysInfo.InstrumentType = packet.Data.Read<string>();
				sysInfo.InstrumentSubType = packet.Data.Read<string>();
				sysInfo.InstrumentFriendlyName = packet.Data.Read<string>();
				sysInfo.SerialNumber = packet.Data.Read<string>();
				sysInfo.InstrumentVersion = packet.Data.Read<UInt16>();
				sysInfo.ReadTime = packet.StartTime;
				return sysInfo;
			}

			if (packet.type == (byte)YcpPacketType.SystemPacket && packet.SubType == 6)
			{
				if (sysInfo == null)
					sysInfo = new YcpSystemInfo();
				// Each data byte is one service code. An empty packet gives an empty array, not
				// null.
				sysInfo.SupportedServices = new YcpServiceCode[packet.Data.Size];
				for (var i = 0; i < packet.Data.Size; i++)
					sysInfo.SupportedServices[i] = (YcpServiceCode)packet.Data[i];
				return sysInfo;
			}

			// Any other packet type or subtype is rejected.
			throw new C4Exception(ErrorCode.InvalidParameter);
		}
	}
}
