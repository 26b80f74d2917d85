/*
 * Builds the same raw session bag from a data session as C4Helper. Here InstrumentInfo is a nested
 * bag of string and int fields, not a SystemInformation object. Structures are walked recursively
 * and each simple value is stored under its name plus unit suffix with a type from GetOutputType,
 * but with no double rounding, no compass flag and no RS time adjustment.
 * ParseSiteInformationFromRivFile reads the site text from the RiverSiteInfo raw bytes in the
 * 160-character layout only.
 */
using System;
using System.IO;
using System.Linq;
using CALDAREX.Peldetro;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Data;
using Lang = TalteVan.Localization.Lang;

namespace TalteVan.Framework.HardwareDriver.C4Lib
{
    #region C4Helper
    public static class C4HelperOld
    {
        #region Public Methods

        /// <summary>
        /// Parse data from a data session.
        /// </summary>
        /// <param name="dataSession">Data session.</param>
        /// <returns>Property bag.</returns>
        /// <exception cref="IOException">Parsing error.</exception>
        public static PropertyBag ParseAdcpRawSessionInfo(CALDAREX.SessionModel.DataSession dataSession)
        {
            // Common exceptions become an IOException with a fixed message and no inner exception.
            try
            {
                PropertyBag rawAdcpSessionInfo = new PropertyBag();
                rawAdcpSessionInfo.SetPropertyBag("InstrumentInfo", ParseInstrumentInfo(dataSession.InstrumentInfo));
                rawAdcpSessionInfo.SetPropertyBag("SensorConfiguration", ParseStructures(dataSession.SensorConfiguration));
                return rawAdcpSessionInfo;
            }
            catch (Exception ex) when (ex.IsCommonException())
            {
                throw new IOException("Could not parse YDFF data");
            }
        }

        /// <summary>
        /// Copies six fields into a bag. InstrumentVersion is stored as an int under the key that
        /// ParseSiteInformationFromRivFile reads back.
        /// </summary>
        public static PropertyBag ParseInstrumentInfo(CALDAREX.SessionModel.InstrumentInfo instrumentInfo)
        {
            PropertyBag returnBag = new PropertyBag();
            returnBag.SetString("InstrumentFullName", instrumentInfo.InstrumentFullName);
            returnBag.SetString("InstrumentFamily", instrumentInfo.InstrumentFamily);
            returnBag.SetString("InstrumentType", instrumentInfo.InstrumentType);
            returnBag.SetString("InstrumentSubType", instrumentInfo.InstrumentSubType);
            returnBag.SetInt("InstrumentVersion", (Int32)instrumentInfo.InstrumentVersion);
            returnBag.SetString("SerialNumber", instrumentInfo.SerialNumber);
            return returnBag;
        }

        /// <summary>
        /// Same keys for live system info; the full name comes from InstrumentFriendlyName.
        /// </summary>
        public static PropertyBag ParseInstrumentInfo(CALDAREX.Ycp.YcpSystemInfo systemInfo)
        {
            PropertyBag returnBag = new PropertyBag();
            returnBag.SetString("InstrumentFullName", systemInfo.InstrumentFriendlyName);
            returnBag.SetString("InstrumentFamily", systemInfo.InstrumentFamily);
            returnBag.SetString("InstrumentType", systemInfo.InstrumentType);
            returnBag.SetString("InstrumentSubType", systemInfo.InstrumentSubType);
            returnBag.SetInt("InstrumentVersion", (Int32)systemInfo.InstrumentVersion);
            returnBag.SetString("SerialNumber", systemInfo.SerialNumber);
            return returnBag;
        }

        /// <summary>
        /// Adds one bag entry per top-level structure, keyed by structure type name, and skips
        /// non-structure values.
        /// </summary>
        public static PropertyBag ParseStructures(PeldetroStructureList structures)
        {
            var structuresBag = new PropertyBag();

            foreach (PeldetroValue structure in structures)
            {
                if (!structure.IsStructure)
                    continue;

                ParseStructuresProcessItem(structuresBag, ((PeldetroStructureType)structure.Type).TypeName, structure);
            }

            return structuresBag;
        }

        private static void ParseStructuresProcessItem(PropertyBag propertyBag, String name, PeldetroValue value)
        {
            if (value.IsNull)
            {
                // The null entry keeps the key present.
                propertyBag.SetString(name, null);
                return;
            }

            if (value.IsSimpleValue)
            {
                // Example: unit m turns name depth into "depth (m)"; a blank unit adds nothing.
                var outputName = name + (String.IsNullOrWhiteSpace(value.Type.UnitName) ? "" : " (" + value.Type.UnitName + ")");

                switch (GetOutputType(value.Type))
                {
                    case OutputType.Integer: propertyBag.SetInt(outputName, value.Get<int>(value.Type.UnitName)); break;
                    case OutputType.Long: propertyBag.SetLong(outputName, value.Get<long>(value.Type.UnitName)); break;
                    case OutputType.Float: propertyBag.SetDouble(outputName, value.Get<float>(value.Type.UnitName)); break;
                    // Doubles are stored as read, with no rounding.
                    case OutputType.Double: propertyBag.SetDouble(outputName, value.Get<double>(value.Type.UnitName)); break;
                    // The clock value is kept and only labelled UTC.
                    case OutputType.DateTime: propertyBag.SetDateTime(outputName, DateTime.SpecifyKind(value.Get<DateTime>(value.Type.UnitName), DateTimeKind.Utc)); break;
                    case OutputType.String: propertyBag.SetString(outputName, value.Get<String>(value.Type.UnitName)); break;
                    default: throw new NotImplementedException();
                }
            }
            else
            {
                // Composite values become nested bags keyed by member names, at any depth.
                var structureBag = new PropertyBag();
                for (var i = 0; i < value.Count; i++)
                {
                    ParseStructuresProcessItem(structureBag, value.Name(i), value[i]);
                }
                propertyBag.SetPropertyBag(name, structureBag);
            }
        }

        /// <summary>
        /// Parses Raw ADCP Session Info to retrieve site information for RiverSurveyor files.
        /// </summary>
        /// <param name="rawSessionInfo">RiverSurveyor File Header Raw Session Info.</param>
        /// <returns>Site information object.</returns>
        public static SiteInformation ParseSiteInformationFromRivFile(PropertyBag rawSessionInfo)
        {
            try
            {
                var instrumentVersion = rawSessionInfo.GetPropertyBag("InstrumentInfo").GetInt("InstrumentVersion");
                // Versions above 150 use twice the byte offsets and lengths: offset 25 starts at
                // byte 100 instead of 50.
                int sizeMultiplier = instrumentVersion > 150 ? 2 : 1;
                // Each int in rawBytes is cast to a byte before decoding.
                var riverSurveyorSiteInformationBuffer = rawSessionInfo.GetPropertyBag("SensorConfiguration").GetPropertyBag("RiverSiteInfo").GetIntArray("rawBytes").Select(item => (Byte)item).ToArray();
                // Decodes UTF-16 little-endian text and trims NUL padding at both ends.
                string parseStringFromBuffer(int offset, int characterCount) => System.Text.Encoding.Unicode.GetString(riverSurveyorSiteInformationBuffer, offset * 2 * sizeMultiplier, characterCount * 2 * sizeMultiplier).Trim('\0');

                // Fields are packed back to back over 160 characters. The seventh argument,
                // vessel, is always empty.
                return new SiteInformation(parseStringFromBuffer(0, 25), parseStringFromBuffer(25, 10), parseStringFromBuffer(35, 25), parseStringFromBuffer(60, 25),
                    parseStringFromBuffer(85, 15), parseStringFromBuffer(100, 10), "", parseStringFromBuffer(110, 50));
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
#pragma warning restore CA1031 // Do not catch general exception types
            {
                // Any failure returns the localized file-read error as site name with the other
                // fields empty.
                return new SiteInformation(Lang.Common_FileReadError, "", "", "", "", "", "", "");
            }
        }

        private enum OutputType { Integer, Long, Float, Double, DateTime, String }

        private static OutputType GetOutputType(PeldetroType peldetroType)
        {
            return GetOutputType(peldetroType.DataType, peldetroType.UnitName, peldetroType.UnitMultiplier);
        }

        private static OutputType GetOutputType(PeldetroDataType peldetroDataType, string unitName, double unitMultiplier)
        {
            // Masks with MaskType and keeps the low byte so only the base type is compared.
            var type = (PeldetroDataType)(byte)(peldetroDataType & PeldetroDataType.MaskType);

            //If there is a unit name or a unit multiplier (not 1), and the unit isn't "count(s)", numeric data is sent back as a double.
            bool hasUnits = ((unitMultiplier != 1.0) || !String.IsNullOrWhiteSpace(unitName)) && new[] { "Count", "Counts" }.All(un => !un.Equals(unitName, StringComparison.OrdinalIgnoreCase));

            if (type == PeldetroDataType.Float) return OutputType.Float;
            if ((type == PeldetroDataType.Double) || (type == PeldetroDataType.Time)) return OutputType.Double;

            //With no units, integer data can remain as Integers or Long.
            if ((type == PeldetroDataType.UInt32) || (type == PeldetroDataType.Int64) || (type == PeldetroDataType.UInt64)) return hasUnits ? OutputType.Double : OutputType.Long;
            if ((type == PeldetroDataType.Int8) || (type == PeldetroDataType.UInt8) || (type == PeldetroDataType.Int16) || (type == PeldetroDataType.UInt16) || (type == PeldetroDataType.Int32)) return hasUnits ? OutputType.Double : OutputType.Integer;
            if (type == PeldetroDataType.DateTime) return hasUnits ? OutputType.Double : OutputType.DateTime;

            //If last chance, use a string for any unconverted data, or bytes.
            return OutputType.String;
        }
        #endregion
    }
    #endregion
}
