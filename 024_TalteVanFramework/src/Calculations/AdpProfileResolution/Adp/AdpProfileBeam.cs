namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp {
    using System;
    using System.Collections.ObjectModel;
    using TalteVan.Framework.Tools;
    using TalteVan.Framework.Tools.SerializationAttributes;
    using TalteVan.Globals.Persistence;
    using TalteVan.Globals.Tools;
    using TalteVan.Units;
    using TalteVan.Units.MeasurementTypeImplementations;

    /// <summary>
    /// Represents one beam sound speed corrected data, above the refraction layer.
    /// </summary>
    [Immutable]
    public partial class AdpProfileBeam : IPropertyBagSerializable {
        /// <summary>
        /// Shared instance with zero cells in every array; CellCount is 0 for it.
        /// </summary>
        public static readonly AdpProfileBeam Empty = new AdpProfileBeam(
            new ReadOnlyCollection<double>(new double[] {}), new ReadOnlyCollection<double>(new double[] { }),
            new ReadOnlyCollection<double>(new double[] { }), new ReadOnlyCollection<double>(new double[] { }),
            new ReadOnlyCollection<double>(new double[] { }));

        /// <summary>
        /// Arrays are kept by reference without length checks; every array is expected to hold one
        /// entry per cell, since CellCount counts only CellSnr.
        /// </summary>
        public AdpProfileBeam(ReadOnlyCollection<double> cellSnr, ReadOnlyCollection<double> cellVelocity,
            ReadOnlyCollection<double> cellVelocityStdDev, ReadOnlyCollection<double> cellVelocityExpectedStdDev,
            ReadOnlyCollection<double> cellCorrelationScore) {

            // CellSnr must not be null, because CellCount reads its Count.
            this.CellSnr = cellSnr;
            this.CellVelocity = cellVelocity;
            this.CellVelocityStdDev = cellVelocityStdDev;
            // The sample parser passes null here, so this array can be missing on beams built from
            // instrument records.
            this.CellVelocityExpectedStdDev = cellVelocityExpectedStdDev;
            this.CellCorrelationScore = cellCorrelationScore;
        }

        /// <summary>
        /// Reads the arrays Serialize writes.
        /// </summary>
        public AdpProfileBeam(PropertyBag propertyBag) : this(
            ToCollection(propertyBag.GetValueWithUnitsArray("CellSnr", MeasurementTypes.Snr)),
            ToCollection(propertyBag.GetValueWithUnitsArray("CellVelocity", MeasurementTypes.Speed)),
            ToCollection(propertyBag.GetValueWithUnitsArray("CellVelocityStdDev", MeasurementTypes.Speed)),
            ToCollection(propertyBag.GetValueWithUnitsArray("CellVelocityExpectedStdDev", MeasurementTypes.Speed)),
            ToCollection(propertyBag.GetValueWithUnitsArray("CellCorrelationScore", MeasurementTypes.Fraction))) {
        }

        private static ReadOnlyCollection<double> ToCollection(double[] values) {
            return new ReadOnlyCollection<double>(values);
        }

        /// <summary>
        /// SNR (dB) by cell.
        /// </summary>
        [PropertyBagSerialization("dB")]
        public ReadOnlyCollection<double> CellSnr { get; }
        /// <summary>
        /// Radial velocity (m/s) measurement by cell. For each cell
        /// the radial velocity takes into account:
        /// (a) adjustment to account for speed of sound refraction
        /// (b) adjustment due to transducer inclination angle from vertical (Theta)
        /// (c) adjustment due to user inclination angle from vertical
        /// (d) adjustment due to speed ambinguities (velocity ambiguities should not be present in displayed results)
        /// Consider Near Field and Far Field corrections
        /// </summary>
        [PropertyBagSerialization("m/s")]
        public ReadOnlyCollection<double> CellVelocity { get; }
        /// <summary>
        /// Array containing radial velocity standard deviation (m/s) by cell
        /// </summary>
        [PropertyBagSerialization("m/s")]
        public ReadOnlyCollection<double> CellVelocityStdDev { get; }
        /// <summary>
        /// Array containing instrument's estimate of the 
        /// uncertainty of a single velocity observation (m/s)
        /// </summary>
        [PropertyBagSerialization("m/s")]
        public ReadOnlyCollection<double> CellVelocityExpectedStdDev { get; }
        /// <summary>
        /// Correlation Score of velocity measurement by cell (0 - 1)
        /// </summary>
        [PropertyBagSerialization("")]
        public ReadOnlyCollection<double> CellCorrelationScore { get; }
        /// <summary>
        /// Number of cells
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public int CellCount => this.CellSnr.Count;

        /// <summary>
        /// SNR is written as Snr, velocities as Speed and the correlation score as Fraction,
        /// matching the units declared on the properties.
        /// </summary>
        public PropertyBag Serialize() {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetValueWithUnitsArray("CellSnr", MeasurementTypes.Snr, this.CellSnr);
            propertyBag.SetValueWithUnitsArray("CellVelocity", MeasurementTypes.Speed, this.CellVelocity);
            propertyBag.SetValueWithUnitsArray("CellVelocityStdDev", MeasurementTypes.Speed, this.CellVelocityStdDev);
            // A beam built from an instrument record has this array null, so serializing such a
            // beam hands a null array to the property store.
            propertyBag.SetValueWithUnitsArray("CellVelocityExpectedStdDev", MeasurementTypes.Speed,
                this.CellVelocityExpectedStdDev);
            propertyBag.SetValueWithUnitsArray("CellCorrelationScore", MeasurementTypes.Fraction,
                this.CellCorrelationScore);
            return propertyBag;
        }

        /// <summary>
        /// Static factory in the shape GetSerializableList expects when AdpProfile restores its
        /// Beams.
        /// </summary>
        public static AdpProfileBeam Deserialize(PropertyBag propertyBag) {
            return new AdpProfileBeam(propertyBag);
        }
    }
}
