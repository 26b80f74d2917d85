/*
 * Holds one immutable set of integer counts and codes, length and speed settings and a profile
 * type, and converts it to and from a PropertyBag. Serialize writes each value under its property
 * name, with lengths stored as Length values with units and AmbiguityVelocity as a Speed value.
 * The PropertyBag constructor reads the same keys back. A Serialize then Deserialize round trip
 * therefore restores the values only while the key strings in both places stay identical.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.Data.RawSample.River
{
    /// <summary>
    /// Every property is get-only and is set once in the main constructor, so an instance cannot
    /// change after it is built.
    /// </summary>
    [Immutable]
    public class AdpData : IPropertyBagSerializable
    {
        /// <summary>
        /// Stores each argument exactly as given with no range checks, so zero or negative sizes,
        /// counts and lengths pass through unchanged.
        /// </summary>
        public AdpData(int pingCount, int beamSetId, 
            int codeLength, int codeSeparation, int codeRepetitions, 
            double blankingDistance, double pulseLength, double pulseLag, double correlationLag,
            double cellSize, double cellStart, double ambiguityVelocity, ProfileType profileType)
        {
            PingCount = pingCount;
            BeamSetId = beamSetId;
            CodeLength = codeLength;
            CodeSeparation = codeSeparation;
            CodeRepetitions = codeRepetitions;
            BlankingDistance = blankingDistance;
            PulseLength = pulseLength;
            PulseLag = pulseLag;
            CorrelationLag = correlationLag;
            CellSize = cellSize;
            CellStart = cellStart;
            AmbiguityVelocity = ambiguityVelocity;
            ProfileType = profileType;
        }

        /// <summary>
        /// Reads the keys written by Serialize. CodeLength, CodeSeparation, CodeRepetitions and
        /// CorrelationLag fall back to 0 when the bag lacks them, so bags written without those
        /// keys still load. Every other key is read without a default.
        /// </summary>
        public AdpData(PropertyBag propertyBag)
            : this(
                propertyBag.GetInt("PingCount"),
                propertyBag.GetInt("BeamSetId"),
                propertyBag.GetInt("CodeLength", 0),
                propertyBag.GetInt("CodeSeparation", 0),
                propertyBag.GetInt("CodeRepetitions", 0),
                propertyBag.GetValueWithUnits("BlankingDistance", MeasurementTypes.Length), 
                propertyBag.GetValueWithUnits("PulseLength", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("PulseLag", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("CorrelationLag", MeasurementTypes.Length, 0),
                propertyBag.GetValueWithUnits("CellSize", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("CellStart", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("AmbiguityVelocity", MeasurementTypes.Speed),
                    propertyBag.GetEnum<ProfileType>("ProfileType")
                )
        {
        }

        public int PingCount { get; }

        public int BeamSetId { get; }

        public int CodeLength { get; }

        public int CodeSeparation { get; }

        public int CodeRepetitions { get; }

        /// <summary>
        /// Length properties carry the "m" tag and are read and written with
        /// MeasurementTypes.Length.
        /// </summary>
        [PropertyBagSerialization("m")]
        public double BlankingDistance { get; }

        [PropertyBagSerialization("m")]
        public double PulseLength { get; }

        [PropertyBagSerialization("m")]
        public double PulseLag { get; }

        [PropertyBagSerialization("m")]
        public double CorrelationLag { get; }

        [PropertyBagSerialization("m")]
        public double CellSize { get; }

        [PropertyBagSerialization("m")]
        public double CellStart { get; }
        
        /// <summary>
        /// Unlike the length properties, this one is tagged "m/s" and is read and written with
        /// MeasurementTypes.Speed, not Length.
        /// </summary>
        [PropertyBagSerialization("m/s")]
        public double AmbiguityVelocity { get; }

        public ProfileType ProfileType { get; }
        /// <summary>
        /// Writes all thirteen values into a fresh bag. Each key here must match the key read in
        /// the PropertyBag constructor, so renaming it on one side only breaks loading.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetInt("PingCount", PingCount);
            propertyBag.SetInt("BeamSetId", BeamSetId);
            propertyBag.SetInt("CodeLength", CodeLength);
            propertyBag.SetInt("CodeSeparation", CodeSeparation);
            propertyBag.SetInt("CodeRepetitions", CodeRepetitions);
            propertyBag.SetValueWithUnits("BlankingDistance", MeasurementTypes.Length, BlankingDistance);
            propertyBag.SetValueWithUnits("PulseLength", MeasurementTypes.Length, PulseLength);
            propertyBag.SetValueWithUnits("PulseLag", MeasurementTypes.Length, PulseLag);
            propertyBag.SetValueWithUnits("CorrelationLag", MeasurementTypes.Length, CorrelationLag);
            propertyBag.SetValueWithUnits("CellSize", MeasurementTypes.Length, CellSize);
            propertyBag.SetValueWithUnits("CellStart", MeasurementTypes.Length, CellStart);
            propertyBag.SetValueWithUnits("AmbiguityVelocity", MeasurementTypes.Speed, AmbiguityVelocity);
            propertyBag.SetEnum("ProfileType", ProfileType);
            return propertyBag;
        }

        /// <summary>
        /// Static counterpart to Serialize; it gives the same result as calling the PropertyBag
        /// constructor directly.
        /// </summary>
        public static AdpData Deserialize(PropertyBag propertyBag)
        {
            return new AdpData(propertyBag);
        }    
    }
}
