/*
 * Immutable description of the instrument that produced a session. It is built either from a YDFF
 * start section plus an optional identification structure, or from a live YCP system-info reply.
 * Both factory methods map their source's fields onto the same seven values, and ToString renders
 * a one-line summary.
 */
using System;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;

namespace CALDAREX.SessionModel
{
	public class InstrumentInfo
	{
		private string instrumentFamily;
		private string instrumentType;
		private string instrumentSubType;
		private string instrumentFullName;
        private ushort instrumentVersion;
        private string serialNumber;
        private DateTime startTime;

        public InstrumentInfo(string family, string type, string subType, string fullName, ushort version, string serialNumber,
            DateTime startTime)
        {
            instrumentFamily = family;
            instrumentType = type;
            instrumentSubType = subType;
            instrumentFullName = fullName;
            instrumentType = type;
            instrumentVersion = version;
            this.serialNumber = serialNumber;
            this.startTime = startTime;
        }

		public string InstrumentFamily 
		{ 
			get { return instrumentFamily; }
		}
		public string InstrumentType 
		{ 
			get { return instrumentType; }
		}
		public string InstrumentSubType 
		{
			get { return instrumentSubType; } 
		}
		public string InstrumentFullName 
		{
			get { return instrumentFullName; }
		}
		public ushort InstrumentVersion 
		{ 
			get { return instrumentVersion; }
		}
		public DateTime StartTime 
		{ 
			get { return startTime; }
		}
        public string SerialNumber
        {
            get { return serialNumber; }
        }

		/// <summary>
		/// The start section supplies family, type, version, serial number and start time. Subtype
		/// defaults to empty and full name to the start section's instrument name. Either default
		/// is replaced only when identificationInfo yields that field; any exception while reading
		/// a field is swallowed and the default stays.
		/// </summary>
		public static InstrumentInfo FromYdff(YdffStartSection startSection, PeldetroValue identificationInfo)
		{
			string subType = "";
			string fullName = startSection.InstrumentName;

            if (identificationInfo != null)
            {
                try { subType = identificationInfo["InstrumentSubType"].Get<string>(); }
                catch { }
                try { fullName = identificationInfo["InstrumentFullName"].Get<string>(); }
                catch { }
            }

			return new InstrumentInfo(startSection.InstrumentFamily,
									  startSection.InstrumentName,
									  subType,
									  fullName,
									  startSection.InstrumentVersion,
                                      startSection.SerialNumber,
									  startSection.StartTime);
		}
		/// <summary>
		/// The start time comes from the caller, not from the system info.
		/// </summary>
		public static InstrumentInfo FromYcp(YcpSystemInfo ycpSystemInfo, DateTime startTime)
		{
			return new InstrumentInfo(
				ycpSystemInfo.InstrumentFamily,
				ycpSystemInfo.InstrumentType,
				ycpSystemInfo.InstrumentSubType,
				ycpSystemInfo.InstrumentFriendlyName,
                ycpSystemInfo.InstrumentVersion,
                ycpSystemInfo.SerialNumber,
				startTime);
		}

		public override string ToString()
		{
            // Version is held in hundredths, so a stored 123 prints as FW=1.23.
            string str = string.Format("{0} {1} SN={2} FW={3:N2} start={4}", this.InstrumentType, this.InstrumentSubType,
                this.SerialNumber, this.InstrumentVersion/100.0, this.startTime.ToString());

            return str;
		}
	}
}
