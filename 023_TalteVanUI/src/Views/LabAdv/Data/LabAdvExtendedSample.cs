/*
 * Bundles one raw probe Sample with a LabAdvViewOperation, a corrected pressure, a depth and a
 * pressure-sensor calibration age in minutes. All properties have private setters that are
 * assigned only in the constructor, so an instance does not change after it is built.
 */
using TalteVan.Framework.Data.Probe;
using TalteVan.UI.Views.LabAdv.DocumentView;
using TalteVan.Units;

namespace TalteVan.UI.Views.LabAdv.Data
{
    public class LabAdvExtendedSample
    {
        public LabAdvExtendedSample(LabAdvViewOperation operation, Sample rawSample, double correctedPressure, double depth, int pressureSensorCalibrationAgeMinutes)
        {
            Operation = operation;
            RawSample = rawSample;
            CorrectedPressure = correctedPressure;
            Depth = depth;
            PressureSensorCalibrationAgeMinutes = pressureSensorCalibrationAgeMinutes;
        }

        public LabAdvViewOperation Operation { get; private set; }
        public Sample RawSample { get; private set; }
        public double CorrectedPressure { get; private set; }
        public double Depth { get; private set; }
        public int PressureSensorCalibrationAgeMinutes { get; private set; }
    }
}
