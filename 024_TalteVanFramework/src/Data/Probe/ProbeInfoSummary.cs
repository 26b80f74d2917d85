using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data.Probe
{
    /// <summary>
    /// Information about a probe.
    /// </summary>
    public class ProbeInfoSummary : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="probeInfo"></param>
        public ProbeInfoSummary(ProbeInfo probeInfo)
        {
            // Only the serial number, firmware version, beam count and beam statistics are kept;
            // instrument type, pressure sensor fields and the raw configuration are dropped.
            SerialNumber = probeInfo.SerialNumber;
            FirmwareVersion = probeInfo.FirmwareVersion;
            NumberOfBeams = probeInfo.NumberOfBeams;
            // This shares the same read-only collection instance as the source ProbeInfo instead
            // of copying it.
            NominalBeamStatistics = probeInfo.NominalBeamStatistics;
        }

        /// <summary>
        /// Construct <see cref="ProbeInfoSummary"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public ProbeInfoSummary(PropertyBag propertyBag)
        {
            SerialNumber = propertyBag.GetString("SerialNumber");
            FirmwareVersion = propertyBag.GetString("FirmwareVersion");
            NumberOfBeams = propertyBag.GetInt("NumberOfBeams");
            // The bag layout matches the same keys that ProbeInfo uses, so these fields line up
            // with that type's stored data.
            NominalBeamStatistics = new ReadOnlyCollection<BeamStatistics>(propertyBag.GetSerializableList("NominalBeamStatistics", pb => BeamStatistics.Deserialize(pb)));
        }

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
        /// Information about the beams.
        /// </summary>
        public ReadOnlyCollection<BeamStatistics> NominalBeamStatistics { get; private set; }

        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetString("SerialNumber", SerialNumber);
            propertyBag.SetString("FirmwareVersion", FirmwareVersion);
            propertyBag.SetInt("NumberOfBeams", NumberOfBeams);
            propertyBag.SetSerializableList("NominalBeamStatistics", NominalBeamStatistics);
            return propertyBag;
        }

        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static ProbeInfoSummary Deserialize(PropertyBag propertyBag)
        {
            return new ProbeInfoSummary(propertyBag);
        }
    }
}
