using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Common;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.QualityControl;
using Taltevan.Framework.Utilities.PressureToDepthConversion;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Everything recorded for one point measurement: its probe samples, the diagnostics sample
    /// taken before it, the handheld and probe it was taken with, and the air pressure and site
    /// position used to turn the probe's pressure into depth. On creation it finds the velocity
    /// spikes among the samples and the probe depth at each sample; both are stored with it.
    /// </summary>
    public class PointMeasurementDetails : IPropertyBagSerializable
    {
        /// <param name="id">The Id the point measurement built from these details gets.</param>
        /// <param name="samplingRate">Samples per second.</param>
        /// <param name="samples">The probe samples, oldest first.</param>
        /// <param name="diagnostics">The diagnostics sample.</param>
        /// <param name="handheldInfo">The handheld the samples were taken with.</param>
        /// <param name="probeInfo">The probe; without it no depth is computed.</param>
        /// <param name="configuration">Gives the salinity; without it no depth is computed.</param>
        /// <param name="airPressure">Pressure at the surface, NaN when not calibrated.</param>
        /// <param name="siteLocation">Position of the site, null when not known.</param>
        public PointMeasurementDetails(Guid id, double samplingRate, IList<Sample> samples, DiagnosticsSample diagnostics,
            HandheldInfo handheldInfo, ProbeInfo probeInfo, DataCollectionConfiguration configuration,
            double airPressure, GpsRecord siteLocation)
        {
            Id = id;
            SamplingRate = samplingRate;
            Samples = new ReadOnlyCollection<Sample>(samples.ToArray());
            Diagnostics = diagnostics;
            HandheldInfo = handheldInfo;
            ProbeInfo = probeInfo;
            AirPressure = airPressure;
            SiteLocation = siteLocation;
            Spikes = new ReadOnlyCollection<int>(FindSpikes(Samples));
            ProbeDepths = new ReadOnlyCollection<double>(ComputeProbeDepths(Samples, probeInfo, configuration, airPressure, siteLocation));
        }

        public PointMeasurementDetails(PropertyBag propertyBag)
        {
            // The keys must match those written by Serialize.
            Id = propertyBag.GetGuid("Id");
            SamplingRate = propertyBag.GetValueWithUnits("SamplingRate", Measurements.Frequency);
            Samples = new ReadOnlyCollection<Sample>(propertyBag.GetSerializableList("Samples", Sample.Deserialize));
            Diagnostics = propertyBag.GetSerializable("Diagnostics", DiagnosticsSample.Deserialize, null);
            HandheldInfo = propertyBag.GetSerializable("HandheldInfo", HandheldInfo.Deserialize, null);
            ProbeInfo = propertyBag.GetSerializable("ProbeInfo", ProbeInfo.Deserialize, null);
            AirPressure = propertyBag.GetValueWithUnits("AirPressure", Measurements.Pressure, double.NaN);
            SiteLocation = propertyBag.GetSerializable("SiteLocation", GpsRecord.Deserialize, null);
            Spikes = new ReadOnlyCollection<int>(propertyBag.GetIntArray("Spikes"));
            // Details saved without depths get one NaN per sample.
            ProbeDepths = new ReadOnlyCollection<double>(propertyBag.ContainsValueWithUnits("ProbeDepths", Measurements.Depth)
                ? propertyBag.GetValueWithUnitsArray("ProbeDepths", Measurements.Depth)
                : Samples.Select(s => double.NaN).ToArray());
        }

        public Guid Id { get; private set; }

        public double SamplingRate { get; private set; }

        public ReadOnlyCollection<Sample> Samples { get; private set; }

        public DiagnosticsSample Diagnostics { get; private set; }

        public HandheldInfo HandheldInfo { get; private set; }

        public ProbeInfo ProbeInfo { get; private set; }

        public double AirPressure { get; private set; }

        public GpsRecord SiteLocation { get; private set; }

        /// <summary>
        /// Indexes of the samples whose velocity is a spike.
        /// </summary>
        public ReadOnlyCollection<int> Spikes { get; private set; }

        /// <summary>
        /// Depth of the probe at each sample (NaN where it cannot be computed).
        /// </summary>
        public ReadOnlyCollection<double> ProbeDepths { get; private set; }

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetGuid("Id", Id);
            propertyBag.SetValueWithUnits("SamplingRate", Measurements.Frequency, SamplingRate);
            propertyBag.SetSerializableList("Samples", Samples);
            if (Diagnostics != null)
                propertyBag.SetSerializable("Diagnostics", Diagnostics);
            if (HandheldInfo != null)
                propertyBag.SetSerializable("HandheldInfo", HandheldInfo);
            if (ProbeInfo != null)
                propertyBag.SetSerializable("ProbeInfo", ProbeInfo);
            propertyBag.SetValueWithUnits("AirPressure", Measurements.Pressure, AirPressure);
            if (SiteLocation != null)
                propertyBag.SetSerializable("SiteLocation", SiteLocation);
            propertyBag.SetIntArray("Spikes", Spikes.ToArray());
            propertyBag.SetValueWithUnitsArray("ProbeDepths", Measurements.Depth, ProbeDepths.ToArray());
            return propertyBag;
        }

        public static PointMeasurementDetails Deserialize(PropertyBag propertyBag)
        {
            return new PointMeasurementDetails(propertyBag);
        }

        /// <summary>
        /// A sample is a spike when its velocity lies outside the interquartile fences on any
        /// axis (a two-beam probe has no Z velocity, so Z is left out of the test).
        /// </summary>
        private static int[] FindSpikes(IList<Sample> samples)
        {
            var velX = samples.Select(s => s.Adv.Velocity.X).ToArray();
            var velY = samples.Select(s => s.Adv.Velocity.Y).ToArray();
            var velZ = samples.Select(s => double.IsNaN(s.Adv.Velocity.Z) ? 0 : s.Adv.Velocity.Z).ToArray();
            var mask = SmartQCVelocitySpikes.GetVelocityMaskForSpikes(velX, velY, velZ);
            return Enumerable.Range(0, mask.Length).Where(ix => mask[ix]).ToArray();
        }

        /// <summary>
        /// Depth of the probe from the gauge pressure (pressure less air pressure) of each sample,
        /// corrected for the flow past the sensor with the water speed despiked over the latest
        /// samples, the way the pressure sensor screens do it for single readings.
        /// </summary>
        private static double[] ComputeProbeDepths(IList<Sample> samples, ProbeInfo probeInfo, DataCollectionConfiguration configuration,
            double airPressure, GpsRecord siteLocation)
        {
            if (probeInfo == null || configuration == null)
                return samples.Select(s => double.NaN).ToArray();

            var despiker = new VelocityDespikerForPressureCorrection();
            var depths = new double[samples.Count];
            for (var i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                despiker.AddSample(sample);
                var dynamicPressureHead = probeInfo.DynamicPressureHeadDragFactor * despiker.DespikedWaterSpeed;
                depths[i] = Math.Max(0,
                    Wgs84PressureToDepthWithDensityAndWaterSpeed.PerformCalculationWithAvailableParameters(configuration, siteLocation,
                        sample.Sensors.Temperature, sample.Sensors.Pressure - airPressure, dynamicPressureHead) +
                    probeInfo.PressureSensorLocation.Z);
            }
            return depths;
        }
    }
}
