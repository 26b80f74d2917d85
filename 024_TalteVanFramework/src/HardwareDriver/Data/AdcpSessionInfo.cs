/*
 * Builds a read-only description of an ADCP session from a raw property bag, which the first two
 * constructors obtain through C4Helper from a data session or a YcpMaster. The main constructor
 * reads instrument info and chooses the raw data format, rejecting unsupported instruments. It
 * then parses the river system and may fill in a missing instrument subtype. All properties are
 * assigned only during construction.
 */
using CALDAREX.Ycp;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using System;
using System.IO;

namespace TalteVan.Framework.HardwareDriver.Data
{
    public class AdcpSessionInfo
    {
        public AdcpSessionInfo(CALDAREX.SessionModel.DataSession session) : this(C4Helper.ParseAdcpRawSessionInfo(session))
        { }

        public AdcpSessionInfo(YcpMaster ycpMaster) : this(C4Helper.ParseAdcpRawSessionInfo(ycpMaster))
        { }

        /// <summary>
        /// Passes false for the ignore flag, so river-system parsing errors propagate to the
        /// caller.
        /// </summary>
        public AdcpSessionInfo(PropertyBag rawSessionInfo) : this(rawSessionInfo, false)
        { }

        public AdcpSessionInfo(PropertyBag rawSessionInfo, bool ignoreRiverSystemParsingErrors)
        {
            RawData = rawSessionInfo;

            SystemInfo = new SystemInformation(rawSessionInfo.GetPropertyBag("InstrumentInfo"));

            // RS is matched by type alone, while RS2 also needs "RS2" in the full name, compared
            // case-insensitively. Any other instrument throws before river-system parsing starts.
            if (SystemInfo.InstrumentType.Equals("RS", StringComparison.OrdinalIgnoreCase))
                RawDataFormat = AdcpSessionRawDataFormat.RiverSurveyor;
            else if (SystemInfo.InstrumentType.Equals("RS2", StringComparison.OrdinalIgnoreCase) &&
                     SystemInfo.InstrumentFullName.ToUpperInvariant().Contains("RS2"))
                RawDataFormat = AdcpSessionRawDataFormat.Rs2;
            else
                throw new InvalidDataException("Unsupported instrument: " + SystemInfo.InstrumentFullName);

            try
            {
                RiverSystem = new RiverSystem(RawData);

                if (SystemInfo.InstrumentType.Equals("RS", StringComparison.OrdinalIgnoreCase) &&
                    string.IsNullOrEmpty(SystemInfo.InstrumentSubType))
                {
                    // A third beam-set frequency within 1 of 1000000 gives M9, so 1000000.4 gives
                    // M9 and 3000000 gives S5.
                    string instrumentSubType = System.Math.Abs(
                                                   RiverSystem.BeamSetFrequencies[2] - 1000000) < 1
                        ? "M9"
                        : "S5";
                    // Rebuilds the info with the derived subtype appended to the full name, so a
                    // full name of "X" becomes "X-M9". The compass flag is taken from the parsed
                    // river system.
                    SystemInfo = new SystemInformation(
                        SystemInfo.InstrumentFamily,
                        SystemInfo.InstrumentType,
                        instrumentSubType,
                        SystemInfo.InstrumentFullName + "-" + instrumentSubType,
                        SystemInfo.InstrumentVersion,
                        SystemInfo.SerialNumber,
                        RiverSystem.HasCompass);
                }
            }
            catch (Exception ex) when (ignoreRiverSystemParsingErrors && PlatformUtilities.IsCommonException(ex)) {}
        }

        public PropertyBag RawData { get; }

        public AdcpSessionRawDataFormat RawDataFormat { get; }

        public SystemInformation SystemInfo { get; }

        public RiverSystem RiverSystem { get; }
    }
}
