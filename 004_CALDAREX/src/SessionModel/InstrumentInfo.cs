using System;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.Ycp;

namespace CALDAREX.SessionModel
{
    /// <summary>
    /// Basic information about an Ocean instrument
    /// </summary>
    public class InstrumentInfo
    {
        private string instrumentFamily;
        private string instrumentType;
        private string instrumentSubType;
        private string instrumentFullName;
        private ushort instrumentVersion;
        private string serialNumber;
        private DateTime startTime;

        /// <summary>
        /// Construct an instanc with the given values.
        /// </summary>
        public InstrumentInfo(string family, string type, string subType, string fullName, 
            ushort version, string serialNumber, DateTime startTime)
        {
            this.instrumentFamily = family;
            this.instrumentSubType = subType;
            this.instrumentFullName = fullName;
            this.instrumentType = type;
            this.instrumentVersion = version;
            this.serialNumber = serialNumber;
            this.startTime = startTime;
        }

        /// <summary>
        /// Instrument family. Could be HW (hardware) or SW (software) or VHW (virtual hardware) 
        /// and so on.
        /// </summary>
        public string InstrumentFamily { get { return instrumentFamily; } }

        /// <summary>
        /// Short name identifier of the instrument. Some instruments of different subtypes can
        /// have the same instrument type, e.g. C4 instruments represent several different
        /// measurement devices, but they all present as instrument type C4.
        /// </summary>
        public string InstrumentType { get { return instrumentType; } }

        /// <summary>
        /// The instrument hardware subtype. Instruments of the same general type, e.g. C4 
        /// instruments, may represent more than one individual instrument hardware subtypes, e.g. 
        /// CT, PT, T or C. These instruments may have different capabilities, but all use the same
        /// generic command protocol.
        /// </summary>
        public string InstrumentSubType { get { return instrumentSubType; } }

        /// <summary>
        /// Long name identifier of the instrument. May not be unique as instruments have version
        /// numbering.
        /// </summary>
        public string InstrumentFullName { get { return instrumentFullName; } }

        /// <summary>
        /// Off-shore instrument version number.
        /// </summary>
        public ushort InstrumentVersion { get { return instrumentVersion; } }

        /// <summary>
        /// Start time of the instrument session. It must be remembered, because 
        /// some instruments return time data relative to start.
        /// </summary>
        public DateTime StartTime { get { return startTime; } }

        /// <summary>
        /// Serial number of the instrument. Is not a unique identifier for the instrument because 
        /// serial number may be reused for different instrument types.
        /// </summary>
        public string SerialNumber { get { return serialNumber; } }

        /// <summary>
        /// Factory method to conveniently construct an instance from YDFF start section
        /// and excerpt of identification info.
        /// </summary>
        public static InstrumentInfo FromYdff(YdffStartSection startSection, PeldetroValue identificationInfo)
        {
            // If either identification field is missing or cannot be read, the error is swallowed
            // and the start section values are used: an empty subtype, and the instrument name as
            // the full name.
            string subType = "";
            string fullName = startSection.InstrumentName;
            if (identificationInfo != null)
            {
                try
                {
                    subType = identificationInfo["InstrumentSubType"].Get<string>(); 
                }
                catch { }
                try
                {
                    fullName = identificationInfo["InstrumentFullName"].Get<string>(); 
                }
                catch { }
            }
            // The instrument name from the start section is used as the instrument type.
            return new InstrumentInfo(startSection.InstrumentFamily, startSection.InstrumentName, 
                subType, fullName, startSection.InstrumentVersion, startSection.SerialNumber, 
                startSection.StartTime);
        }

        /// <summary>
        /// Constructs an instance from the YCP system info.
        /// </summary>
        public static InstrumentInfo FromYcp(YcpSystemInfo ycpSystemInfo, DateTime startTime)
        {
            return new InstrumentInfo(ycpSystemInfo.InstrumentFamily, ycpSystemInfo.InstrumentType,
                ycpSystemInfo.InstrumentSubType, ycpSystemInfo.InstrumentFriendlyName,
                ycpSystemInfo.InstrumentVersion, ycpSystemInfo.SerialNumber, startTime
                );
        }

        /// <summary>
        /// Formatted information about the instrument.
        /// </summary>
        public override string ToString()
        {
            // The version is shown divided by 100, so 123 appears as FW=1.23 (the separator
            // depends on the current culture).
            string txt = string.Format("{0} {1} SN={2} FW={3:N2} start={4}", InstrumentType, InstrumentSubType,
                SerialNumber, InstrumentVersion / 100.0, startTime.ToString());
            return txt;
        }
    }
}
