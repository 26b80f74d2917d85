/*
 * Condenses a beam check into an identifier, a time, a sample count and a set of quality control
 * warning flags, so it can be stored and listed without the samples. It is built from a full
 * BeamCheck, from a FlowTracker1BeamCheckResult pass/fail result, or from a PropertyBag written by
 * Serialize. Unlike BeamCheck, the stored form has no format record and is read back without a
 * version check.
 */
using System;
using System.Linq;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data
{
    public class BeamCheckSummary : IPropertyBagSerializable
    {
        public BeamCheckSummary(BeamCheck beamCheck)
        {
            Id = beamCheck.Id;
            // First cannot fail here because BeamCheck never holds an empty sample list.
            Time = beamCheck.Samples.First().Time;
            NumberOfSamples = beamCheck.Samples.Count;

            AutoQualityControlWarnings = beamCheck.AutoQualityControlWarnings;
        }

        public BeamCheckSummary(FlowTracker1BeamCheckResult beamCheckResult)
        {
            Id = Guid.Empty;
            Time = beamCheckResult.Time;
            // This kind of result carries no identifier or sample list, so Id is Guid.Empty and
            // the count is -1 rather than a real number of samples.
            NumberOfSamples = -1;

            AutoQualityControlWarnings = QualityControlWarnings.None;

            if (!beamCheckResult.NoiseLevelPassed)
                AutoQualityControlWarnings |= QualityControlWarnings.NoiseLevel;

            // A failed SNR test sets three warning flags at once; for example, a result that fails
            // only SNR yields LowSnr | ApproachingLowSnr | SnrDiffersBetweenBeams and nothing
            // else.
            if (!beamCheckResult.SnrPassed)
                AutoQualityControlWarnings |= QualityControlWarnings.LowSnr | QualityControlWarnings.ApproachingLowSnr | QualityControlWarnings.SnrDiffersBetweenBeams;

            if (!beamCheckResult.PeakLocationPassed)
                AutoQualityControlWarnings |= QualityControlWarnings.PeakPosition;

            if (!beamCheckResult.PeakShapePassed)
                AutoQualityControlWarnings |= QualityControlWarnings.PeakShape;
        }

        public BeamCheckSummary(PropertyBag propertyBag)
        {
            Id = propertyBag.GetGuid("Id");
            Time = propertyBag.GetDateTime("Time");
            NumberOfSamples = propertyBag.GetInt("NumberOfSamples");
            AutoQualityControlWarnings = propertyBag.GetEnumArray<QualityControlWarnings>("AutoQualityControlWarnings").ToQualityControlWarnings();
        }

        public Guid Id { get; private set; }
        public DateTime Time { get; private set; }
        public int NumberOfSamples { get; private set; }
        public QualityControlWarnings AutoQualityControlWarnings { get; private set; }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetGuid("Id", Id);
            propertyBag.SetDateTime("Time", Time);
            propertyBag.SetInt("NumberOfSamples", NumberOfSamples);
            propertyBag.SetEnumArray("AutoQualityControlWarnings", AutoQualityControlWarnings.ToEnumArrayCompatible());
            return propertyBag;
        }

        public static BeamCheckSummary Deserialize(PropertyBag propertyBag)
        {
            return new BeamCheckSummary(propertyBag);
        }
    }
}
