/*
 * Holds the settings of one analog output channel: the variable it drives, its minimum and maximum
 * values, and a unit of measurement. Only the variable and the range go into the property bag. The
 * channel number comes from the caller on both construction paths. The unit is looked up again
 * from the variable and the units configuration each time an instance is built.
 */
using Talrarel.Framework.Units;
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.Devices
{
    public class AnalogOutputChannelConfiguration : IPropertyBagSerializable
    {
        public int ChannelNumber { get; private set; }

        public AnalogOutputVariable DataVariable { get; private set; }
        public double MinValue { get; private set; }
        public double MaxValue { get; private set; }
        public IUnitOfMeasurement UnitOfMeasurement { get; private set; }

        public AnalogOutputChannelConfiguration(int channelNumber, AnalogOutputVariable dataVariable, double minValue, double maxValue, UnitsConfiguration unitsConfiguration)
        {
            ChannelNumber = channelNumber;
            DataVariable = dataVariable;
            MinValue = minValue;
            MaxValue = maxValue;

            // Get the appropriate type of measurement based on the hardware variable and project units configuration.
            UnitOfMeasurement = AnalogOutputVariableTranslatorAndUnitsMapper.GetUnitOfMeasurement(DataVariable, unitsConfiguration);
        }

        /// <summary>
        /// Reads the stored keys and chains to the main constructor, so the unit lookup runs the
        /// same way as for a new instance. Key names must match those written by Serialize.
        /// </summary>
        public AnalogOutputChannelConfiguration(int channelNumber, PropertyBag serializationInfo, UnitsConfiguration unitsConfiguration) :
            this(
            channelNumber,
                serializationInfo.GetEnum<AnalogOutputVariable>("DataVariable"),
                serializationInfo.GetDouble("MinValue"),
                serializationInfo.GetDouble("MaxValue"),
                unitsConfiguration)
        { }

        #region IPropertyBagSerializable Members

        public PropertyBag Serialize()
        {
            var properties = new PropertyBag();
            // Neither the channel number nor the unit is written; on load the caller passes the
            // number again and the unit is derived.
            properties.AddValue("DataVariable", DataVariable);
            properties.AddValue("MinValue", MinValue);
            properties.AddValue("MaxValue", MaxValue);
            return properties;
        }

        #endregion
    }
}
