/*
 * Stores the geometry and signal settings of one beam: mounting offset, azimuth and elevation
 * angles, maximum range, system frequency, and an SNR scale and offset. BeamCalculations reads the
 * offsets, angles and range to build the beam's segment. The beam number is kept out of the
 * property bag, and the caller supplies it on both construction paths.
 */
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.Devices
{
    public class BeamInfoConfiguration : IPropertyBagSerializable
    {
        public int BeamNumber { get; private set; }
        public double BeamOffsetX { get; private set; }
        public double BeamOffsetY { get; private set; }
        public double BeamOffsetZ { get; private set; }
        public double BeamAzimuth { get; private set; }
        public double BeamElevation { get; private set; }
        public double BeamMaximumRange { get; private set; }
        public double SystemFrequency { get; private set; }
        /// <summary>
        /// SnrScale alone has a public setter, so it can change after loading, and Serialize writes
        /// whatever value it holds then.
        /// </summary>
        public double SnrScale { get; set; }
        public double SnrOffset { get; private set; }

        public BeamInfoConfiguration(int beamNumber, double systemFrequency, double beamOffsetX, double beamOffsetY, double beamOffsetZ, double beamAzimuth, double beamElevation, double beamMaximumRange, double snrScale, double snrOffset)
        {
            BeamNumber = beamNumber;
            SystemFrequency = systemFrequency;
            BeamOffsetX = beamOffsetX;
            BeamOffsetY = beamOffsetY;
            BeamOffsetZ = beamOffsetZ;
            BeamAzimuth = beamAzimuth;
            BeamElevation = beamElevation;
            BeamMaximumRange = beamMaximumRange;
            SnrScale = snrScale;
            SnrOffset = snrOffset;
        }

        /// <summary>
        /// Every key has a default, so a bag with missing keys still loads: frequency 3000000.0,
        /// SnrScale 0.1, all other values 0. Arguments must follow the main constructor's order,
        /// which puts frequency before the offsets. Two swapped doubles would still compile.
        /// </summary>
        public BeamInfoConfiguration(int beamNumber, PropertyBag serializationInfo) :
            this(
            beamNumber,
                serializationInfo.GetDouble("SystemFrequency", 3000000.0d),
                serializationInfo.GetDouble("BeamOffsetX", 0.0d),
                serializationInfo.GetDouble("BeamOffsetY", 0.0d),
                serializationInfo.GetDouble("BeamOffsetZ", 0.0d),
                serializationInfo.GetDouble("BeamAzimuth", 0.0d),
                serializationInfo.GetDouble("BeamElevation", 0.0d),
                serializationInfo.GetDouble("BeamMaximumRange", 0.0d),
                serializationInfo.GetDouble("SnrScale", 0.1),
                serializationInfo.GetDouble("SnrOffset", 0.0d))
        { }

        #region IPropertyBagSerializable Members

        /// <summary>
        /// Writes every field except BeamNumber under the keys the bag constructor reads. Loading
        /// the result with the same beam number rebuilds an equal set of values.
        /// </summary>
        public PropertyBag Serialize()
        {
            var properties = new PropertyBag();
            properties.AddValue("SystemFrequency", SystemFrequency);
            properties.AddValue("BeamOffsetX", BeamOffsetX);
            properties.AddValue("BeamOffsetY", BeamOffsetY);
            properties.AddValue("BeamOffsetZ", BeamOffsetZ);
            properties.AddValue("BeamAzimuth", BeamAzimuth);
            properties.AddValue("BeamElevation", BeamElevation);
            properties.AddValue("BeamMaximumRange", BeamMaximumRange);
            properties.AddValue("SnrScale", SnrScale);
            properties.AddValue("SnrOffset", SnrOffset);
            return properties;
        }

        #endregion
    }
}
