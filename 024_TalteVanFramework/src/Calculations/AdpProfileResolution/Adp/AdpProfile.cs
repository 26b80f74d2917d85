namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp {
    using TalteVan.Framework.Tools;
    using TalteVan.Framework.Tools.SerializationAttributes;
    using TalteVan.Globals.Persistence;
    using TalteVan.Globals.Tools;
    using System.Collections.ObjectModel;
    using System.Linq;
    using TalteVan.Units;
    using TalteVan.Units.MeasurementTypeImplementations;

    /// <summary>
    /// Represents the profile data in an ADP sample.
    /// </summary>
    [Immutable]
    public class AdpProfile : IPropertyBagSerializable {
        /// <summary>
        /// Stores every argument as given with no checks; beams is kept by reference, so an empty
        /// collection makes CellCount 0 and a null one makes CellCount throw.
        /// </summary>
        public AdpProfile(int pings, int beamSetId, int codeLength, int codeSeparation, int codeRepetitions,
            double blankingDistance, double pulseLength, double pulseLag, double correlationLag, double cellSize,
            double cellStart, double velocityAmbiguity, ReadOnlyCollection<AdpProfileBeam> beams) {
            this.Pings = pings;
            this.BeamSetId = beamSetId;
            this.CodeLength = codeLength;
            this.CodeSeparation = codeSeparation;
            this.CodeRepetitions = codeRepetitions;
            this.BlankingDistance = blankingDistance;
            this.PulseLength = pulseLength;
            this.PulseLag = pulseLag;
            this.CorrelationLag = correlationLag;
            this.CellSize = cellSize;
            this.CellStart = cellStart;
            this.VelocityAmbiguity = velocityAmbiguity;
            this.Beams = beams;
        }

        /// <summary>
        /// Restores a profile written by Serialize; each key name and measurement type must match
        /// the ones Serialize writes, or the value is read back under the wrong name or unit.
        /// </summary>
        public AdpProfile(PropertyBag propertyBag) : this(
            propertyBag.GetInt("Pings"),
            propertyBag.GetInt("BeamSetId"),
            propertyBag.GetInt("CodeLength"),
            propertyBag.GetInt("CodeSeparation"),
            propertyBag.GetInt("CodeRepetitions"),
            propertyBag.GetValueWithUnits("BlankingDistance", MeasurementTypes.Length),
            propertyBag.GetValueWithUnits("PulseLength", MeasurementTypes.Length),
            propertyBag.GetValueWithUnits("PulseLag", MeasurementTypes.Length),
            propertyBag.GetValueWithUnits("CorrelationLag", MeasurementTypes.Length),
            propertyBag.GetValueWithUnits("CellSize", MeasurementTypes.Length),
            propertyBag.GetValueWithUnits("CellStart", MeasurementTypes.Length),
            propertyBag.GetValueWithUnits("VelocityAmbiguity", MeasurementTypes.Speed),
            new ReadOnlyCollection<AdpProfileBeam>(
                propertyBag.GetSerializableList("Beams", AdpProfileBeam.Deserialize))) {
        }

        /// <summary>
        /// Number of valid pings in profile measurement
        /// (A proper number of pings is important for discharge measurement and 
        /// bottom/boundary distance analysis but not for other post-processing)
        /// </summary>
        public int Pings { get; }

        /// <summary>
        /// Holds -1 when the instrument record marked the beam set id as bad, so a negative value
        /// means "unknown" rather than a real beam set.
        /// </summary>
        public int BeamSetId { get; }

        /// <summary>
        /// Number of chips in code
        /// </summary>
        public int CodeLength { get; }
        /// <summary>
        /// Separation between code recordings
        /// </summary>
        public int CodeSeparation { get; }
        /// <summary>
        /// Number of times Code is repeated in between pings
        /// </summary>
        public int CodeRepetitions { get; }
        /// <summary>
        /// Range near the instrument where no measurements can be made (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double BlankingDistance { get; }
        /// <summary>
        /// Pulse length in length (m).
        /// slantPulseLength = verticalCellLength / cosd(90 - beamAngle)
        /// slantPulseLength = (verticalCellLength + c*0.5e-6) / cosd(90 - beamAngle)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double PulseLength { get; }

        /// <summary>
        /// Range offset between pulses during profile measurement (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double PulseLag { get; }
        /// <summary>
        /// Range offset between pulses used during correlation processing (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double CorrelationLag { get; }
        /// <summary>
        /// Size of cell (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double CellSize { get; }
        /// <summary>
        /// Distance from ADCP where profile processing starts (m)
        /// </summary>
        [PropertyBagSerialization("m")]
        public double CellStart { get; }
        /// <summary>
        /// Velocity above which wrapping occurs in stages (m/s)
        /// </summary>
        [PropertyBagSerialization("m/s")]
        public double VelocityAmbiguity { get; }
        /// <summary>
        /// Profile data for each beam
        /// </summary>
        public ReadOnlyCollection<AdpProfileBeam> Beams { get; }
        /// <summary>
        /// Number of cells per ping
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public int CellCount { get { return this.Beams.Count == 0 ? 0 : this.Beams.First().CellCount; } }

        /// <summary>
        /// Lengths and speeds are written with their measurement type so they can be read back in
        /// base units; CellCount is derived from the beams and is not stored.
        /// </summary>
        public PropertyBag Serialize() {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetInt("Pings", this.Pings);
            propertyBag.SetInt("BeamSetId", this.BeamSetId);
            propertyBag.SetInt("CodeLength", this.CodeLength);
            propertyBag.SetInt("CodeSeparation", this.CodeSeparation);
            propertyBag.SetInt("CodeRepetitions", this.CodeRepetitions);
            propertyBag.SetValueWithUnits("BlankingDistance", MeasurementTypes.Length, this.BlankingDistance);
            propertyBag.SetValueWithUnits("PulseLength", MeasurementTypes.Length, this.PulseLength);
            propertyBag.SetValueWithUnits("PulseLag", MeasurementTypes.Length, this.PulseLag);
            propertyBag.SetValueWithUnits("CorrelationLag", MeasurementTypes.Length, this.CorrelationLag);
            propertyBag.SetValueWithUnits("CellSize", MeasurementTypes.Length, this.CellSize);
            propertyBag.SetValueWithUnits("CellStart", MeasurementTypes.Length, this.CellStart);
            propertyBag.SetValueWithUnits("VelocityAmbiguity", MeasurementTypes.Speed, this.VelocityAmbiguity);
            // Each beam writes its own nested bag through AdpProfileBeam.Serialize, in collection
            // order.
            propertyBag.SetSerializableList("Beams", this.Beams);
            return propertyBag;
        }

        /// <summary>
        /// Static factory in the shape expected by GetSerializableList so a profile can itself be
        /// restored as a list element.
        /// </summary>
        public static AdpProfile Deserialize(PropertyBag propertyBag) {
            return new AdpProfile(propertyBag);
        }
    }
}
