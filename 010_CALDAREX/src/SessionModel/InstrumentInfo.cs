/*
 * Holds the identity of one recording instrument (family, type, subtype, display name, numeric
 * version, serial number and session start time) as fields set only by the constructor. Instances
 * come from one of two factories: FromYdff builds one from a data file's start section, and
 * FromYcp builds one from a live system-info record plus a caller-supplied start time. Equality
 * compares every field by value, so two separately built instances describing the same instrument
 * and start time compare equal.
 */
using System;
using CALDAREX.Yss;
using CALDAREX.Ycp;
using CALDAREX.Peldetro;

namespace CALDAREX.SessionModel
{
    public class InstrumentInfo : IEquatable<InstrumentInfo>
    {
        private string instrumentFamily;
        private string instrumentType;
        private string instrumentSubType;
        private string instrumentFullName;
        private ushort instrumentVersion;
        private string serialNumber;
        private DateTime startTime;

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Compares the seven fields in turn and stops at the first difference. String fields use
        /// ordinal value comparison, so two null strings count as equal, and the start times must
        /// match to the tick.
        /// </summary>
        public bool Equals(InstrumentInfo other)
        {
            if (other == null)
                return false;

            if (instrumentFamily != other.instrumentFamily)
                return false;

            if (instrumentType != other.instrumentType)
                return false;

            if (instrumentSubType != other.instrumentSubType)
                return false;

            if (instrumentFullName != other.instrumentFullName)
                return false;

            if (instrumentVersion != other.instrumentVersion)
                return false;

            if (serialNumber != other.serialNumber)
                return false;

            if (startTime != other.startTime)
                return false;

            return true;
        }

        public InstrumentInfo(string family, string type, string subType, string fullName, ushort version, string serialNumber, DateTime startTime)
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

        public string InstrumentFamily { get { return instrumentFamily; } }
        public string InstrumentType { get { return instrumentType; } }
        public string InstrumentSubType { get { return instrumentSubType; } }
        public string InstrumentFullName { get { return instrumentFullName; } }
        public ushort InstrumentVersion { get { return instrumentVersion; } }
        public DateTime StartTime { get { return startTime; } }
        public string SerialNumber { get { return serialNumber; } }

        /// <summary>
        /// Takes most values straight from the start section, but subtype and full name may come
        /// from the IdentificationInfo structure for older files.
        /// </summary>
        public static InstrumentInfo FromYdff(Ydff.YdffStartSection startSection, PeldetroValue identificationInfo)
        {
            string instrumentSubType = startSection.InstrumentSubType;
            string instrumentFullName = startSection.InstrumentDisplayName;

            // Older files (version below 6) are read from IdentificationInfo. If a member is
            // absent or cannot be read as a string, the exception is swallowed and the
            // start-section value already assigned stays. Example: a version 5 file with only
            // InstrumentSubType present gets that subtype and keeps the start section's display
            // name.
            if (identificationInfo != null && startSection.YdffVersion < 6)
            {
				// Get the subtype, fullname from v5 IdentificationInfo
                try {
                    instrumentSubType = identificationInfo["InstrumentSubType"].Get<string>();
                } catch { }

                try {
                    instrumentFullName = identificationInfo["InstrumentFullName"].Get<string>();
                } catch { }
            }

            return new InstrumentInfo(
                startSection.InstrumentFamily,
                startSection.InstrumentType,
                instrumentSubType,
                instrumentFullName,
                startSection.InstrumentVersion,
                startSection.SerialNumber,
                startSection.StartTime);
        }

        /// <summary>
        /// Uses the system info's friendly name as the full name. The start time comes from the
        /// caller because the live record has none.
        /// </summary>
        public static InstrumentInfo FromYcp(YcpSystemInfo ycpSystemInfo, DateTime startTime)
        {
            return new InstrumentInfo(ycpSystemInfo.InstrumentFamily,
                ycpSystemInfo.InstrumentType,
                ycpSystemInfo.InstrumentSubType,
                ycpSystemInfo.InstrumentFriendlyName,
                ycpSystemInfo.InstrumentVersion,
                ycpSystemInfo.SerialNumber,
                startTime);
        }

        public override string ToString()
        {
            // The version is shown in hundredths with two decimals, so a version of 123 prints as
            // 1.23, with the decimal separator of the current culture.
            string instInfo = string.Format("{0} {1} SN={2} FW={3:N2} start={4}", InstrumentType, InstrumentSubType, SerialNumber, InstrumentVersion / 100.0, startTime.ToString());
            return instInfo;
        }

        /// <summary>
        /// Returns false for null or any object that is not an InstrumentInfo, so the typed
        /// comparison only ever sees a non-null instance.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj == null) {
                return false;
            }
            var other = obj as InstrumentInfo;
            if (other == null) {
                return false;
            }
            return Equals(other);
        }
    }
}
