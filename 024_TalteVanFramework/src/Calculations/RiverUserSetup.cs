using System.Linq;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Per-measurement user settings; Edge1 and Edge2 fields are paired per bank, and StartEdge
    /// selects the discharge sign in SmbaMethod.
    /// </summary>
    public class RiverUserSetup
    {
        /// <summary>
        /// Gets or sets the average interval in seconds to average transect velocities into ensembles.
        /// </summary>
        public ushort AvgInterval { get; set; }

        /// <summary>
        /// Gets or sets the coordinate system.
        /// </summary>
        public CoordinateSystem CoordinateSystem { get; set; }

        /// <summary>
        /// Gets or sets the velocity reference.
        /// </summary>
        public Calculations.TrackReference VelocityReference { get; set; }

        /// <summary>
        /// Gets or sets the options for Track reference method
        /// </summary>
        public Calculations.TrackReference TrackReference { get; set; }

        /// <summary>
        /// Gets or sets the depth reference.
        /// </summary>
        public DepthReference DepthReference { get; set; }

        /// <summary>
        /// Gets or sets the sensor depth.
        /// </summary>
        public double SensorDepth { get; set; }

        /// <summary>
        /// Gets or sets the magnetic declination in degrees.
        /// </summary>
        public double MagneticDeclinationInDeg { get; set; }

        /// <summary>
        /// Gets or sets the Gps offset X.  Offset from center of Gps antenna to
        /// center of instrument, in meters.
        /// </summary>
        public double GpsOffsetX { get; set; }

        /// <summary>
        /// Gets or sets the Gps offset Y.  Offset from center of Gps antenna to
        /// center of instrument, in meters.
        /// </summary>
        public double GpsOffsetY { get; set; }

        /// <summary>
        /// Gets or sets the heading source.
        /// </summary>
        public HeadingSource HeadingSource { get; set; } = HeadingSource.InternalCompass;

        /// <summary>
        /// Gets or sets the distance to bank 1.
        /// </summary>
        public double DistanceToBank1 { get; set; }

        /// <summary>
        /// Gets or sets the user edge coefficient 1.
        /// </summary>
        public double UserEdgeCoefficient1 { get; set; }

        /// <summary>
        /// Gets or sets the estimated Q 1 in cms.
        /// </summary>
        public double EstimatedQ1 { get; set; }

        /// <summary>
        /// Gets or sets the method used for top and bottom edge discharge 1.
        /// </summary>
        public ushort Method1 { get; set; }

        /// <summary>
        /// Gets or sets the number of profiles to use for top and bottom edge discharge 1.
        /// </summary>
        public byte EdgeProfiles1 { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the Show Edge Dialog 1
        /// should be shown to the user.
        /// </summary>
        public bool ShowEdgeDialog1 { get; set; }

        /// <summary>
        /// Gets or sets the distance to bank 2.
        /// </summary>
        public double DistanceToBank2 { get; set; }

        /// <summary>
        /// Gets or sets the user edge coefficient 2.
        /// </summary>
        public double UserEdgeCoefficient2 { get; set; }

        /// <summary>
        /// Gets or sets the estimated Q 2 im cms.
        /// </summary>
        public double EstimatedQ2 { get; set; }

        /// <summary>
        /// Gets or sets the method used for top and bottom edge discharge 2.
        /// </summary>
        public ushort Method2 { get; set; }

        /// <summary>
        /// Gets or sets the number of profiles to use for top and bottom edge discharge 2.
        /// </summary>
        public byte EdgeProfiles2 { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the Show Edge Dialog 2
        /// should be shown to the user.
        /// </summary>
        public bool ShowEdgeDialog2 { get; set; }

        /// <summary>
        /// Gets or sets the start edge.
        /// </summary>
        public ushort StartEdge { get; set; }

        /// <summary>
        /// Gets or sets the distance in millimeters to adjust the edge
        /// at which valid data is no longer usable.
        /// </summary>
        public ushort ScreeningDistanceInMm { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether to use composite tracks.
        /// </summary>
        public bool UseCompositeTracks { get; set; }

        /// <summary>
        /// Gets or sets the salinity in ppt.
        /// </summary>
        public double Salinity { get; set; }

        /// <summary>
        /// Gets or sets the temperature used in processing in Deg C.
        /// </summary>
        public double TemperatureOverride { get; set; }

        /// <summary>
        /// Gets or sets the sound speed used in processing in m/s.
        /// </summary>
        public double SoundSpeedOverride { get; set; }

        /// <summary>
        /// Gets or sets the heading correction that is applied to the Hdt external heading
        /// that users can supply as a method to fix the ADCP to the vessel.
        /// </summary>
        public double HdtHeadingCorrection { get; set; }

        /// <summary>
        /// Gets or sets the heading correction that is applied to the internal compass heading
        /// that users can supply as a method to fix the ADCP to the vessel.
        /// </summary>
        public double InternalCompassHeadingCorrection { get; set; }

        /// <summary>
        /// Gets or sets the transect azimuth, positive value in positive Y direction.
        /// </summary>
        public double TransectAzimuth { get; set; }

        /// <summary>
        /// Gets or sets the StationaryDischargeMethod method enumeration.
        /// </summary>
        public StationaryDischargeMethod StationaryDischargeMethod { get; set; }

        /// <summary>
        /// Gets or sets the RiverScreen settings.
        /// </summary>
        public RiverScreen RiverScreen { get; set; }
    }
}
