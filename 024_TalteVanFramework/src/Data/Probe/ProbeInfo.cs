using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TalteVan.Framework.Common;
using TalteVan.Framework.Data.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data.Probe
{
    /// <summary>
    /// Information about a probe.
    /// </summary>
    public class ProbeInfo : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instrumentType"></param>
        /// <param name="serialNumber"></param>
        /// <param name="firmareVersion"></param>
        /// <param name="numberOfBeams"></param>
        /// <param name="nominalBeamStatistics"></param>
        /// <param name="isPressureSensorPresent"></param>
        /// <param name="pressureSensorLocation"></param>
        /// <param name="dynamicPressureHeadDragFactor"></param>
        /// <param name="configuration"></param>
        public ProbeInfo(string instrumentType, string serialNumber, string firmareVersion, int numberOfBeams,
            BeamStatistics[] nominalBeamStatistics, bool isPressureSensorPresent, XyzData pressureSensorLocation, double dynamicPressureHeadDragFactor, double probeBottomZ,
            PropertyBag configuration)
        {
            InstrumentType = instrumentType;
            SerialNumber = serialNumber;
            FirmwareVersion = firmareVersion;
            NumberOfBeams = numberOfBeams;
            // The caller's array is wrapped, not copied, so later changes to that array show
            // through this collection; a null array throws here.
            NominalBeamStatistics = new ReadOnlyCollection<BeamStatistics>(nominalBeamStatistics);
            IsPressureSensorPresent = isPressureSensorPresent;
            PressureSensorLocation = pressureSensorLocation;
            DynamicPressureHeadDragFactor = dynamicPressureHeadDragFactor;
            // The probeBottomZ parameter has no doc entry, but it is stored like the others and
            // saved with distance units.
            ProbeBottomZ = probeBottomZ;
            RawConfiguration = configuration;
        }

        /// <summary>
        /// Construct <see cref="ProbeInfo"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public ProbeInfo(PropertyBag propertyBag)
        {
            InstrumentType = propertyBag.GetString("InstrumentType");
            SerialNumber = propertyBag.GetString("SerialNumber");
            FirmwareVersion = propertyBag.GetString("FirmwareVersion");
            NumberOfBeams = propertyBag.GetInt("NumberOfBeams");
            NominalBeamStatistics = new ReadOnlyCollection<BeamStatistics>(propertyBag.GetSerializableList("NominalBeamStatistics", pb => BeamStatistics.Deserialize(pb)));
            // Optional fields fall back to defaults when their keys are absent: false for the
            // sensor flag, NaN for the drag factor and bottom Z, and null for the raw
            // configuration.
            IsPressureSensorPresent = propertyBag.GetBool("IsPressureSensorPresent", false);
            // The location is read only when a distance-with-units entry exists; otherwise it
            // becomes XyzData.UndefinedValue rather than failing.
            PressureSensorLocation = propertyBag.ContainsValueWithUnits("PressureSensorLocation", Measurements.Distance) ? propertyBag.GetXyzDataWithUnits("PressureSensorLocation", Measurements.Distance) : XyzData.UndefinedValue;
            DynamicPressureHeadDragFactor = propertyBag.GetDouble("DynamicPressureHeadDragFactor", double.NaN);
            // Bottom Z falls back to NaN when missing, so callers must test with double.IsNaN
            // rather than compare to a number.
            ProbeBottomZ = propertyBag.GetValueWithUnits("ProbeBottomZ", Measurements.Distance, double.NaN);
            RawConfiguration = propertyBag.GetPropertyBag("RawConfiguration", null);
        }

        /// <summary>
        /// Probe type/name
        /// </summary>
        public string InstrumentType { get; private set; }

        /// <summary>
        /// Probe serial number
        /// </summary>
        public string SerialNumber { get; private set; }

        /// <summary>
        /// Firmware version
        /// </summary>
        public string FirmwareVersion { get; private set; }

        /// <summary>
        /// Number of beams on probe.
        /// </summary>
        public int NumberOfBeams { get; private set; }

        /// <summary>
        /// Is there a pressure sensor?
        /// </summary>
        public bool IsPressureSensorPresent { get; private set; }

        /// <summary>
        /// The location of the pressure sensor.
        /// Is NaN if the pressure sensor isn't enabled.
        /// </summary>
        public XyzData PressureSensorLocation { get; private set; }

        /// <summary>
        /// Get the dynamic pressure head drag factor.
        /// </summary>
        public double DynamicPressureHeadDragFactor { get; private set; }
        
        /// <summary>
        /// Get the probe bottom Z.
        /// </summary>
        public double ProbeBottomZ { get; private set; }

        /// <summary>
        /// Information about the beams.
        /// </summary>
        public ReadOnlyCollection<BeamStatistics> NominalBeamStatistics { get; private set; }

        /// <summary>
        /// The raw configuration.  Normally only relevent for debugging and/or
        /// non-TalteVan probes.  Note also that this is an optional field.
        /// </summary>
        [PropertyBagOptionalSerialization]
        public PropertyBag RawConfiguration { get; private set; }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetString("InstrumentType", InstrumentType);
            propertyBag.SetString("SerialNumber", SerialNumber);
            propertyBag.SetString("FirmwareVersion", FirmwareVersion);
            propertyBag.SetInt("NumberOfBeams", NumberOfBeams);
            propertyBag.SetSerializableList("NominalBeamStatistics", NominalBeamStatistics);
            propertyBag.SetBool("IsPressureSensorPresent", IsPressureSensorPresent);
            // The location is always written, even when it holds XyzData.UndefinedValue because no
            // sensor was recorded.
            propertyBag.SetXyzDataWithUnits("PressureSensorLocation", Measurements.Distance, PressureSensorLocation);
            propertyBag.SetDouble("DynamicPressureHeadDragFactor", DynamicPressureHeadDragFactor);
            propertyBag.SetValueWithUnits("ProbeBottomZ", Measurements.Distance, ProbeBottomZ);
            // RawConfiguration is optional and may be null, so its key is written only when a
            // value exists; the loading constructor turns a missing key back into null.
            if (RawConfiguration != null)
            {
                propertyBag.SetPropertyBag("RawConfiguration", RawConfiguration);
            }
            return propertyBag;
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static ProbeInfo Deserialize(PropertyBag propertyBag)
        {
            return new ProbeInfo(propertyBag);
        }
    }
}
