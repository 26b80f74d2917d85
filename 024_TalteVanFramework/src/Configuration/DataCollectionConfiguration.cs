/*
 * Holds the settings for one data collection run and converts them to and from a PropertyBag. An
 * instance is built either from defaults for a given mode or from a bag, and Deserialize simply
 * wraps the bag constructor. Serialize writes the same keys the bag constructor reads, so a saved
 * instance loads back with the same values. The nested DischargeConfiguration exists only in
 * Discharge mode, and both constructors and Serialize check the mode before touching it. Clone
 * builds a default instance for the same mode and then overwrites every property, copying the
 * nested configurations with their own Clone methods.
 */
namespace TalteVan.Framework.Configuration
{
    using System;
    using Data.SerializationAttributes;
    using Framework.Common;
    using Globals.Persistence;
    using TalteVan.Units;

    public class DataCollectionConfiguration : IPropertyBagSerializable
    {
        #region Constructors

        public DataCollectionConfiguration(DataCollectionMode mode)
        {
            DataCollectionMode = mode;
            AveragingTime = TimeSpan.FromSeconds(40);
            SamplingRate = 2;
            Salinity = 0;
            // Temperature and SoundSpeed start as NaN rather than a number, and Serialize writes
            // them out unchanged.
            Temperature = Double.NaN;
            SoundSpeed = Double.NaN;
            MountingCorrection = 0;
            QualityControl = new QualityControlConfiguration();
            // In any mode other than Discharge, Discharge stays null.
            if (DataCollectionMode == DataCollectionMode.Discharge)
                Discharge = new DischargeConfiguration();
        }

        public DataCollectionConfiguration(PropertyBag propertyBag)
        {
            DataCollectionMode = propertyBag.GetEnum<DataCollectionMode>("DataCollectionMode");
            AveragingTime = propertyBag.GetTimeSpan("AveragingTime");
            SamplingRate = propertyBag.GetValueWithUnits("SamplingRate", Measurements.Frequency);
            // A bag that has a plain "Salinity (pss)" double uses that value. Otherwise the
            // unit-tagged "Salinity" key is read. Serialize only writes "Salinity", so bags
            // produced by this class take the second branch.
            if (propertyBag.Contains("Salinity (pss)"))
                Salinity = propertyBag.GetDouble("Salinity (pss)");
            else
                Salinity = propertyBag.GetValueWithUnits("Salinity", Measurements.Salinity);
            Temperature = propertyBag.GetValueWithUnits("Temperature", Measurements.Temperature);
            SoundSpeed = propertyBag.GetValueWithUnits("SoundSpeed", Measurements.SoundSpeed);
            MountingCorrection = propertyBag.GetValueWithUnits("MountingCorrection", Measurements.FractionPercent);
            QualityControl = new QualityControlConfiguration(propertyBag.GetPropertyBag("QualityControl"));
            // A "Discharge" entry is read only in Discharge mode, so in other modes any such entry
            // is ignored and the property stays null.
            if (DataCollectionMode == DataCollectionMode.Discharge)
                Discharge = new DischargeConfiguration(propertyBag.GetPropertyBag("Discharge"));
        }

        #endregion

        #region Properties

        public DataCollectionMode DataCollectionMode { get; private set; }
        public TimeSpan AveragingTime { get; set; }
        public double SamplingRate { get; set; }
        public double Salinity { get; set; }
        public double Temperature { get; set; }
        public double SoundSpeed { get; set; }
        public double MountingCorrection { get; set; }
        public QualityControlConfiguration QualityControl { get; private set; }

        [PropertyBagOptionalSerialization]
        public DischargeConfiguration Discharge { get; private set; }

        #endregion

        #region Serialization

        public PropertyBag Serialize()
        {
            PropertyBag pb = new PropertyBag();
            pb.SetEnum("DataCollectionMode", DataCollectionMode);
            pb.SetTimeSpan("AveragingTime", AveragingTime);
            pb.SetValueWithUnits("SamplingRate", Measurements.Frequency, SamplingRate);
            pb.SetValueWithUnits("Salinity", Measurements.Salinity, Salinity);
            pb.SetValueWithUnits("Temperature", Measurements.Temperature, Temperature);
            pb.SetValueWithUnits("SoundSpeed", Measurements.SoundSpeed, SoundSpeed);
            pb.SetValueWithUnits("MountingCorrection", Measurements.FractionPercent, MountingCorrection);
            pb.SetSerializable("QualityControl", QualityControl);
            // This matches the read side: in other modes no "Discharge" key is written, so
            // Discharge being null there is never serialized.
            if (DataCollectionMode == DataCollectionMode.Discharge)
                pb.SetSerializable("Discharge", Discharge);

            return pb;
        }

        public DataCollectionConfiguration Clone()
        {
            // In Discharge mode the mode constructor first creates a default
            // DischargeConfiguration, and the initializer then replaces it with a copy of this
            // one. The nested objects are cloned, so editing the copy does not change the
            // original.
            return new DataCollectionConfiguration(DataCollectionMode)
            {
                AveragingTime = AveragingTime,
                SamplingRate = SamplingRate,
                Salinity = Salinity,
                Temperature = Temperature,
                SoundSpeed = SoundSpeed,
                MountingCorrection = MountingCorrection,
                QualityControl = QualityControl.Clone(),
                Discharge = Discharge == null ? null : Discharge.Clone()
            };
        }

        public static DataCollectionConfiguration Deserialize(PropertyBag pb)
        {
            return new DataCollectionConfiguration(pb);
        }

        #endregion
    }
}
