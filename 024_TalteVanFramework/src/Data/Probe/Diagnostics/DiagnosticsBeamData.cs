/*
 * Pairs one beam's statistics with its profile values and converts both to and from a PropertyBag.
 * The profile is exposed read-only, and DiagnosticsSample checks its length against the sample's
 * profile ranges.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data.Probe.Diagnostics
{
    public class DiagnosticsBeamData : IPropertyBagSerializable
    {
        #region Properties

        public BeamStatistics Statistics { get; private set; }
        public ReadOnlyCollection<double> Profile { get; private set; }
        #endregion

        public DiagnosticsBeamData(BeamStatistics statistics, double[] profile)
        {
            Statistics = statistics;
            // ReadOnlyCollection wraps the caller's array rather than copying it, so later writes
            // to that array show through Profile.
            Profile = new ReadOnlyCollection<double>(profile);
        }

        public DiagnosticsBeamData(PropertyBag propertyBag)
        {
            Statistics = propertyBag.GetSerializable("Statistics", BeamStatistics.Deserialize);
            Profile = new ReadOnlyCollection<double>(propertyBag.GetDoubleArray("Profile"));
        }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetSerializable("Statistics", Statistics);
            // ToArray copies the values out because the bag stores a plain double array.
            propertyBag.SetDoubleArray("Profile", Profile.ToArray());
            return propertyBag;
        }
        
        public static DiagnosticsBeamData Deserialize(PropertyBag propertyBag)
        {
            return new DiagnosticsBeamData(propertyBag);
        }
    }
}
