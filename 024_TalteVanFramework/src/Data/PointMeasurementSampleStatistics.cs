/*
 * Summarises a point measurement's samples into one summary per quantity and converts them to and
 * from a PropertyBag, with each value tagged by its measurement kind. The first constructor works
 * from raw samples and computes velocity twice: once over all samples and once with the spike
 * indices removed. The second constructor rebuilds the object from a bag written by Serialize,
 * using the same keys and measurement kinds. GetFinalVelocity then uses the despiked velocity
 * unless that summary counts no X values.
 */
using System;
using System.Linq;
using TalteVan.Framework.Common;
using TalteVan.Framework.Data.Probe;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.Data
{
    public static class PointMeasurementSampleStatisticsHelper
    {
        /// <summary>
        /// Falls back to the original velocity when the despiked X count is zero or less. That can
        /// happen when every sample index is listed in Spikes and the despiked set is empty.
        /// </summary>
        public static XyzDataSummary GetFinalVelocity(this PointMeasurementSampleStatistics statistics)
        {
            return statistics.DespikedVelocity.X.Count <= 0 ? statistics.OriginalVelocity : statistics.DespikedVelocity;
        }
    }

    public class PointMeasurementSampleStatistics : IPropertyBagSerializable
    {
        #region Properties

        public XyzDataSummary OriginalVelocity { get; private set; }
        public XyzDataSummary DespikedVelocity { get; private set; }

        public MeasurementValueSummary Temperature { get; private set; }

        public MeasurementValueSummary BatteryVoltage { get; private set; }

        public MeasurementValueSummary Tilt { get; private set; }

        public MeasurementValueSummary Pressure { get; private set; }

        public MeasurementValueSummary ProbeDepth { get; private set; }

        public BeamDataSummary Snr { get; private set; }

        #endregion

        #region Ctor

        public PointMeasurementSampleStatistics(PointMeasurementDetails data)
        {
            OriginalVelocity = new XyzDataSummary(data.Samples.Select(s => s.Adv.Velocity));
            // Filters by sample position. The index overload of Where drops sample ix when Spikes
            // contains ix, so with 5 samples and Spikes {1, 3} the despiked set keeps samples 0, 2
            // and 4. ToArray runs the filter once.
            var despikedSamples = data.Samples.Where((s, ix) => !data.Spikes.Contains(ix)).ToArray();
            DespikedVelocity = new XyzDataSummary(despikedSamples.Select(s => s.Adv.Velocity));

            Temperature = new MeasurementValueSummary(data.Samples.Select(s => s.Sensors.Temperature));
            BatteryVoltage = new MeasurementValueSummary(data.Samples.Select(s => s.Sensors.Voltage));
            // Tilt is not read directly. It is computed for each sample from the accelerometer
            // reading through FrameworkUtilities.ComputeTilt.
            Tilt = new MeasurementValueSummary(data.Samples.Select(s => FrameworkUtilities.ComputeTilt(s.Sensors.Accelerometer)));
            Pressure = new MeasurementValueSummary(data.Samples.Select(s => s.Sensors.Pressure));
            // Probe depth comes from the separate ProbeDepths sequence, not from Samples.
            ProbeDepth = new MeasurementValueSummary(data.ProbeDepths);

            Snr = new BeamDataSummary(data.Samples.Select(s => s.Adv.Snr));
        }

        /// <summary>
        /// Every key and measurement kind here must match what Serialize writes, or a value would
        /// be looked up under the wrong name or unit.
        /// </summary>
        public PointMeasurementSampleStatistics(PropertyBag propertyBag)
        {
            OriginalVelocity = propertyBag.GetSerializableWithUnits("OriginalVelocity", Measurements.WaterSpeed, XyzDataSummary.Deserialize);
            DespikedVelocity = propertyBag.GetSerializableWithUnits("DespikedVelocity", Measurements.WaterSpeed, XyzDataSummary.Deserialize);
            Temperature = propertyBag.GetSerializableWithUnits("Temperature", Measurements.Temperature, MeasurementValueSummary.Deserialize);
            BatteryVoltage = propertyBag.GetSerializableWithUnits("BatteryVoltage", Measurements.Voltage, MeasurementValueSummary.Deserialize);
            Tilt = propertyBag.GetSerializableWithUnits("Tilt", Measurements.Angle, MeasurementValueSummary.Deserialize);
            Pressure = propertyBag.GetSerializableWithUnits("Pressure", Measurements.Pressure, MeasurementValueSummary.Deserialize);
            // Pressure is read first because its Count sizes the fallback used when the ProbeDepth
            // lookup returns null. The fallback holds one NaN per pressure value, so
            // Pressure.Count 20 gives 20 NaNs.
            var probeDepth = propertyBag.GetSerializableWithUnits("ProbeDepth", Measurements.Depth, MeasurementValueSummary.Deserialize);
            if (probeDepth == null)
                probeDepth = new MeasurementValueSummary(Enumerable.Range(0, Pressure.Count).Select(ix => double.NaN));
            ProbeDepth = probeDepth;
            Snr = propertyBag.GetSerializableWithUnits("Snr", Measurements.Snr, BeamDataSummary.Deserialize);
        }

        #endregion

        #region PropertyBag

        /// <summary>
        /// Writes every summary under the key and measurement kind that the PropertyBag constructor
        /// reads back.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetSerializableWithUnits("OriginalVelocity", Measurements.WaterSpeed, OriginalVelocity);
            propertyBag.SetSerializableWithUnits("DespikedVelocity", Measurements.WaterSpeed, DespikedVelocity);
            propertyBag.SetSerializableWithUnits("Temperature", Measurements.Temperature, Temperature);
            propertyBag.SetSerializableWithUnits("BatteryVoltage", Measurements.Voltage, BatteryVoltage );
            propertyBag.SetSerializableWithUnits("Tilt", Measurements.Angle, Tilt);
            propertyBag.SetSerializableWithUnits("Pressure", Measurements.Pressure, Pressure);
            propertyBag.SetSerializableWithUnits("ProbeDepth", Measurements.Depth, ProbeDepth);
            propertyBag.SetSerializableWithUnits("Snr", Measurements.Snr, Snr);
            return propertyBag;
        }
        /// <summary>
        /// Static factory with the shape passed as the Deserialize argument to bag lookups, as in
        /// the calls in the constructor above.
        /// </summary>
        public static PointMeasurementSampleStatistics Deserialize(PropertyBag propertyBag)
        {
            return new PointMeasurementSampleStatistics(propertyBag);
        }

        #endregion
    }
}
