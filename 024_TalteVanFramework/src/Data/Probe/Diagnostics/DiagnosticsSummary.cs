/*
 * Reduces a diagnostics sample to its boundary data and each beam's statistics, dropping profiles
 * and readings, and converts that to and from a PropertyBag. The first constructor builds it from
 * a full DiagnosticsSample. The second reads back what Serialize writes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data.Probe.Diagnostics
{
    public class DiagnosticsSummary : IPropertyBagSerializable
    {
        /// <summary>
        /// Boundary refers to the sample's own BoundaryData object. The beam statistics keep the
        /// sample's beam order.
        /// </summary>
        public DiagnosticsSummary(DiagnosticsSample diagnosticsSample)
        {
            Boundary = diagnosticsSample.Boundary;
            Beams = new ReadOnlyCollection<BeamStatistics>(diagnosticsSample.Beams.Select(b => b.Statistics).ToArray());
        }

        public DiagnosticsSummary(PropertyBag propertyBag)
        {
            Boundary = propertyBag.GetSerializable("Boundary", BoundaryData.Deserialize);
            // Beams is stored as a list of BeamStatistics bags, so reading uses
            // BeamStatistics.Deserialize, not DiagnosticsBeamData.Deserialize.
            Beams = new ReadOnlyCollection<BeamStatistics>(propertyBag.GetSerializableList("Beams", BeamStatistics.Deserialize));
        }

        #region Properties

        public BoundaryData Boundary { get; private set; }

        public ReadOnlyCollection<BeamStatistics> Beams { get; private set; }

        #endregion

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetSerializable("Boundary", Boundary);
            // Writes only the statistics list, so profiles from the source sample cannot be
            // recovered from this bag.
            propertyBag.SetSerializableList("Beams", Beams);
            return propertyBag;
        }

        public static DiagnosticsSummary Deserialize(PropertyBag propertyBag)
        {
            return new DiagnosticsSummary(propertyBag);
        }
    }
}
