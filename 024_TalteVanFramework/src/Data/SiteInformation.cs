/*
 * Holds an immutable set of free-text descriptors for a measurement site: site name, station
 * number, location, operator, vessel, measurement number, gauge height information and comments.
 * Serialize and the PropertyBag constructor round-trip all eight strings under their property
 * names, and CloneWithChanges copies the record with selected fields replaced. Two report builders
 * turn the record into a "SiteInformation" section. The moving-boat section includes gauge height
 * information and the stationary section leaves it out. In both, only the site name is created as
 * a field that reports an error when missing.
 */
using System.Collections.Generic;
using TalteVan.Framework.Reports;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
    [Immutable]
    public class SiteInformation : IPropertyBagSerializable
    {
        /// <summary>
        /// Any argument may be null. No field is validated or trimmed.
        /// </summary>
        public SiteInformation(string siteName, string stationNumber, string location, string operatorName, string vessel, string measurementNumber, string gaugeHeightInformation, string comments)
        {
            SiteName = siteName;
            StationNumber = stationNumber;
            Location = location;
            Operator = operatorName;
            Vessel = vessel;
            MeasurementNumber = measurementNumber;
            GaugeHeightInformation = gaugeHeightInformation;
            Comments = comments;
        }

        #region Properties

        public string SiteName { get; }
        public string StationNumber { get; }
        public string Location { get; }
        public string Operator { get; }
        public string Vessel { get; }
        public string MeasurementNumber { get; }
        public string GaugeHeightInformation { get; }
        public string Comments { get; }

        #endregion

        /// <summary>
        /// Every field is null, so report sections built from Blank show all fields empty, with the
        /// site-name field in its missing-value state.
        /// </summary>
        public static readonly SiteInformation Blank = new SiteInformation(null, null, null, null, null, null, null, null);

        #region Serialization

        /// <summary>
        /// Each of the eight strings is written under its own property name, including null values,
        /// exactly as the PropertyBag setter receives them.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetString(nameof(SiteName), SiteName);
            propertyBag.SetString(nameof(StationNumber), StationNumber);
            propertyBag.SetString(nameof(Location), Location);
            propertyBag.SetString(nameof(Operator), Operator);
            propertyBag.SetString(nameof(Vessel), Vessel);
            propertyBag.SetString(nameof(MeasurementNumber), MeasurementNumber);
            propertyBag.SetString(nameof(GaugeHeightInformation), GaugeHeightInformation);
            propertyBag.SetString(nameof(Comments), Comments);
            return propertyBag;
        }

        public SiteInformation(PropertyBag propertyBag)
            : this(propertyBag.GetString(nameof(SiteName)),
                propertyBag.GetString(nameof(StationNumber)),
                propertyBag.GetString(nameof(Location)),
                propertyBag.GetString(nameof(Operator)),
                propertyBag.GetString(nameof(Vessel)),
                propertyBag.GetString(nameof(MeasurementNumber)),
                propertyBag.GetString(nameof(GaugeHeightInformation)),
                propertyBag.GetString(nameof(Comments)))
        {
        }

        public static SiteInformation Deserialize(PropertyBag propertyBag)
        {
            return new SiteInformation(propertyBag);
        }

        #endregion

        #region Change Handling

        /// <summary>
        /// A null argument keeps the existing value. A field can therefore be replaced by an empty
        /// string but never set back to null through this method.
        /// </summary>
        public SiteInformation CloneWithChanges(
            string siteName = null,
            string stationNumber = null,
            string location = null,
            string operatorName = null,
            string vessel = null,
            string measurementNumber = null,
            string gaugeHeightInformation = null,
            string comments = null
        )
        {
            return new SiteInformation(
                siteName ?? SiteName,
                stationNumber ?? StationNumber,
                location ?? Location,
                operatorName ?? Operator,
                vessel ?? Vessel,
                measurementNumber ?? MeasurementNumber,
                gaugeHeightInformation ?? GaugeHeightInformation,
                comments ?? Comments
            );
        }

        #endregion

        #region Reporting

        /// <summary>
        /// Builds the fields in a fixed order and lets ReportUtilities.AdjustOrder rearrange them
        /// for the given report format. The section carries a single action label, Common_Change.
        /// </summary>
        public Section GetMovingBoatReportSection(ReportFormat reportFormat)
        {
            // Site name uses CreateFieldWithErrorOnMissing, while every other field uses plain
            // CreateField, so an empty site name is the only one treated as an error.
            List<ISectionItem> fields = new List<ISectionItem>
            {
                Field.CreateFieldWithErrorOnMissing(Lang.Common_SiteName, SiteName),
                Field.CreateField(Lang.Common_StationNumber, StationNumber),
                Field.CreateField(Lang.Common_Location, Location),
                Field.CreateField(Lang.Common_Operator, Operator),
                Field.CreateField(Lang.Common_Vessel, Vessel),
                Field.CreateField(Lang.Common_MeasurementNumber, MeasurementNumber),
                Field.CreateField(Lang.Common_GaugeHeightInformation, GaugeHeightInformation),
                Field.CreateField(Lang.Common_Comments, Comments),
            };

            return new Section("SiteInformation", Lang.Common_SiteInformation, ReportUtilities.AdjustOrder(fields, reportFormat),
                false, new string[] { Lang.Common_Change });
        }

        /// <summary>
        /// Same as the moving-boat section except that the gauge height information field is
        /// omitted.
        /// </summary>
        public Section GetStationaryReportSection(ReportFormat reportFormat)
        {
            List<ISectionItem> fields = new List<ISectionItem>
            {
                Field.CreateFieldWithErrorOnMissing(Lang.Common_SiteName, SiteName),
                Field.CreateField(Lang.Common_StationNumber, StationNumber),
                Field.CreateField(Lang.Common_Location, Location),
                Field.CreateField(Lang.Common_Operator, Operator),
                Field.CreateField(Lang.Common_Vessel, Vessel),
                Field.CreateField(Lang.Common_MeasurementNumber, MeasurementNumber),
                Field.CreateField(Lang.Common_Comments, Comments),
            };

            return new Section("SiteInformation", Lang.Common_SiteInformation, ReportUtilities.AdjustOrder(fields, reportFormat),
                false, new string[] { Lang.Common_Change });
        }

        #endregion
    }
}
