using System;
using TalteVan.Framework.Common;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Handheld;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// One velocity measurement at a fractional depth of a station, as kept in the data file: the
    /// statistics of its samples and the results computed from them. The samples themselves are
    /// kept apart in a PointMeasurementDetails with the same Id.
    /// </summary>
    public class PointMeasurement : IPropertyBagSerializable
    {
        /// <param name="fractionalDepth">Depth below the surface as a fraction of the depth (0.6 for 6/10).</param>
        /// <param name="distanceFromBottom">Height of the measuring point above the bottom.</param>
        /// <param name="startTime">Time (UTC) of the first sample.</param>
        /// <param name="endTime">Time (UTC) of the last sample.</param>
        /// <param name="details">The samples the measurement is made of.</param>
        /// <param name="handheldInfo">The handheld software, wading rod and units it was taken with.</param>
        public PointMeasurement(double fractionalDepth, double distanceFromBottom, DateTime startTime, DateTime endTime,
            PointMeasurementDetails details, HandheldInfoSummary handheldInfo)
        {
            Id = details.Id;
            FractionalDepth = fractionalDepth;
            DistanceFromBottom = distanceFromBottom;
            StartTime = startTime;
            EndTime = endTime;
            HandheldInfo = handheldInfo;
            ProbeInfo = details.ProbeInfo == null ? null : new ProbeInfoSummary(details.ProbeInfo);
            Diagnostics = details.Diagnostics == null ? null : new DiagnosticsSummary(details.Diagnostics);
            SampleStatistics = new PointMeasurementSampleStatistics(details);
            Calculations = new PointMeasurementCalculations();
        }

        public PointMeasurement(PropertyBag propertyBag)
        {
            // The keys must match those written by Serialize.
            Id = propertyBag.GetGuid("Id");
            FractionalDepth = propertyBag.GetValueWithUnits("FractionalDepth", Measurements.FractionDecimal);
            DistanceFromBottom = propertyBag.GetValueWithUnits("DistanceFromBottom", Measurements.Depth);
            StartTime = propertyBag.GetDateTime("StartTime");
            EndTime = propertyBag.GetDateTime("EndTime");
            HandheldInfo = propertyBag.GetSerializable("HandheldInfo", HandheldInfoSummary.Deserialize, null);
            ProbeInfo = propertyBag.GetSerializable("ProbeInfo", ProbeInfoSummary.Deserialize, null);
            Diagnostics = propertyBag.GetSerializable("Diagnostics", DiagnosticsSummary.Deserialize, null);
            SampleStatistics = propertyBag.GetSerializable("SampleStatistics", PointMeasurementSampleStatistics.Deserialize);
            Calculations = propertyBag.GetSerializable("Calculations", PointMeasurementCalculations.Deserialize);
        }

        private PointMeasurement()
        {
        }

        public Guid Id { get; private set; }

        public double FractionalDepth { get; private set; }

        public double DistanceFromBottom { get; private set; }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public HandheldInfoSummary HandheldInfo { get; private set; }

        public ProbeInfoSummary ProbeInfo { get; private set; }

        public DiagnosticsSummary Diagnostics { get; private set; }

        public PointMeasurementSampleStatistics SampleStatistics { get; private set; }

        public PointMeasurementCalculations Calculations { get; private set; }

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetGuid("Id", Id);
            propertyBag.SetValueWithUnits("FractionalDepth", Measurements.FractionDecimal, FractionalDepth);
            propertyBag.SetValueWithUnits("DistanceFromBottom", Measurements.Depth, DistanceFromBottom);
            propertyBag.SetDateTime("StartTime", StartTime);
            propertyBag.SetDateTime("EndTime", EndTime);
            if (HandheldInfo != null)
                propertyBag.SetSerializable("HandheldInfo", HandheldInfo);
            if (ProbeInfo != null)
                propertyBag.SetSerializable("ProbeInfo", ProbeInfo);
            if (Diagnostics != null)
                propertyBag.SetSerializable("Diagnostics", Diagnostics);
            propertyBag.SetSerializable("SampleStatistics", SampleStatistics);
            propertyBag.SetSerializable("Calculations", Calculations);
            return propertyBag;
        }

        /// <summary>
        /// A copy whose calculation results can be changed without touching this one; the
        /// read-only parts are shared.
        /// </summary>
        public PointMeasurement Clone()
        {
            return new PointMeasurement
            {
                Id = Id,
                FractionalDepth = FractionalDepth,
                DistanceFromBottom = DistanceFromBottom,
                StartTime = StartTime,
                EndTime = EndTime,
                HandheldInfo = HandheldInfo,
                ProbeInfo = ProbeInfo,
                Diagnostics = Diagnostics,
                SampleStatistics = SampleStatistics,
                Calculations = Calculations.Clone()
            };
        }

        public static PointMeasurement Deserialize(PropertyBag propertyBag)
        {
            return new PointMeasurement(propertyBag);
        }
    }
}
