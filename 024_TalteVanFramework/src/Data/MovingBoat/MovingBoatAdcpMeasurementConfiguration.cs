namespace TalteVan.Framework.Data.MovingBoat
{
    using TalteVan.Globals.Persistence;
    using TalteVan.Globals.Tools;
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Configuration for a MovingBoat ADCP measurement.
    /// </summary>
    [Immutable]
    public class MovingBoatAdcpMeasurementConfiguration : IPropertyBagSerializable
    {
        /// <summary>
        /// Creates a new instance of the <see cref="MovingBoatAdcpMeasurementConfiguration"/> class.
        /// </summary>
        /// <param name="adcpMeasurementId">ID of ADCP measurement</param>
        /// <param name="setup">Transect setup.</param>
        /// <param name="isEnabledInSessionSummary">Whether the measurement is enabled in the session summary</param>
        /// <param name="summary"><see cref="AdcpMeasurementSummary"/></param>
        /// <param name="sampleConfigurations">Configuration for split samples in ADCP Measurement</param>
        /// <param name="isInternalBleConnectionUsed">Whether or not an internal bluetooth connection was used for data collection</param>
        public MovingBoatAdcpMeasurementConfiguration(
            string adcpMeasurementId,
            TransectSetup setup,
            bool isEnabledInSessionSummary,
            AdcpMeasurementSummary summary,
            IEnumerable<MovingBoatSampleConfiguration> sampleConfigurations,
            bool isInternalBleConnectionUsed)
        {
            this.AdcpMeasurementId = adcpMeasurementId;
            this.Setup = setup;
            this.IsEnabledInSessionSummary = isEnabledInSessionSummary;
            this.Summary = summary;
            // An existing ReadOnlyCollection is reused without copying, so its contents still
            // follow any list that it wraps; any other sequence is copied.
            this.SampleConfigurations = (sampleConfigurations as ReadOnlyCollection<MovingBoatSampleConfiguration>) ??
                                        new ReadOnlyCollection<MovingBoatSampleConfiguration>(sampleConfigurations.ToArray());
            this.IsInternalBleConnectionUsed = isInternalBleConnectionUsed;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MovingBoatAdcpMeasurementConfiguration"/> class.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public MovingBoatAdcpMeasurementConfiguration(PropertyBag propertyBag)
        {
            this.AdcpMeasurementId = propertyBag.GetString(nameof(MovingBoatAdcpMeasurementConfiguration.AdcpMeasurementId));
            this.Setup = propertyBag.GetSerializable(nameof(MovingBoatAdcpMeasurementConfiguration.Setup), TransectSetup.Deserialize);
            // Older bags without this key load as enabled.
            this.IsEnabledInSessionSummary = propertyBag.GetBool(nameof(MovingBoatAdcpMeasurementConfiguration.IsEnabledInSessionSummary), true);
            this.Summary = propertyBag.GetSerializable(nameof(MovingBoatAdcpMeasurementConfiguration.Summary), AdcpMeasurementSummary.Deserialize);
            // The bag constructor always wraps a new list, unlike the main constructor, which may
            // share the caller's collection.
            this.SampleConfigurations = new ReadOnlyCollection<MovingBoatSampleConfiguration>(
                propertyBag.GetSerializableList<MovingBoatSampleConfiguration>(
                    nameof(MovingBoatAdcpMeasurementConfiguration.SampleConfigurations), MovingBoatSampleConfiguration.Deserialize));
            // Older bags without this key load as not using the internal connection.
            this.IsInternalBleConnectionUsed = propertyBag.GetBool(nameof(MovingBoatAdcpMeasurementConfiguration.IsInternalBleConnectionUsed), false);
        }

        /// <summary>
        /// Gets the ID of the ADCP measurement.
        /// </summary>
        public string AdcpMeasurementId { get; }

        /// <summary>
        /// Gets the transect setup.
        /// </summary>
        public TransectSetup Setup { get; }

        /// <summary>
        /// Gets the enabled status in session summary for the current measurement
        /// </summary>
        public bool IsEnabledInSessionSummary { get; }

        /// <summary>
        /// Gets the <see cref="AdcpMeasurementSummary"/>
        /// </summary>
        public AdcpMeasurementSummary Summary { get; }

        /// <summary>
        /// Gets the configuration of each split sample in a moving boat measurement.
        /// </summary>
        public ReadOnlyCollection<MovingBoatSampleConfiguration> SampleConfigurations { get; }

        /// <summary>
        /// Gets whether internal bluetooth connection was used for data collection
        /// </summary>
        public bool IsInternalBleConnectionUsed { get; }

        /// <summary>
        /// Gets the property bag.
        /// </summary>
        /// <returns>Returns a property bag containing the object's state information.</returns>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();

            propertyBag.SetString(nameof(this.AdcpMeasurementId), this.AdcpMeasurementId);
            propertyBag.SetSerializable(nameof(this.Setup), this.Setup);
            propertyBag.SetBool(nameof(this.IsEnabledInSessionSummary), this.IsEnabledInSessionSummary);
            propertyBag.SetSerializable(nameof(this.Summary), this.Summary);
            // The sample configurations are written as a list of nested bags in their current
            // order.
            propertyBag.SetSerializableList(nameof(this.SampleConfigurations), this.SampleConfigurations);
            propertyBag.SetBool(nameof(this.IsInternalBleConnectionUsed), this.IsInternalBleConnectionUsed);

            return propertyBag;
        }

        /// <summary>
        /// Gets an instance of the class from a property bag.
        /// </summary>
        /// <param name="propertyBag">Property bag that contains the object's state information.</param>
        public static MovingBoatAdcpMeasurementConfiguration Deserialize(PropertyBag propertyBag)
        {
            return new MovingBoatAdcpMeasurementConfiguration(propertyBag);
        }
    }
}
