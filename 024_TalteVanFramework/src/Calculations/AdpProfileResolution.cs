namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Contains different coordinate systems used in Horizontal Velocity calculations like
    /// Beam, XYZ, ENU.
    /// </summary>
    public enum CoordinateSystem
    { Beam, Xyz, Enu }

    /// <summary>
    /// Contains types of Depth References used in Discharge Settings like
    /// VerticalBeam and BottomTrack.
    /// </summary>
    public enum DepthReference
    { VerticalBeam, BottomTrack }

    /// <summary>
    /// Represents the source of heading data for navigation: whether or not it is unavailable,
    /// provided by an internal compass, or provided by a heading sensor (e.g. HDT)
    /// </summary>
    public enum HeadingSource
    { None, InternalCompass, Hdt }

    /// <summary>
    /// Contains types of Discharge Methods like MidSection and MeanSection.
    /// </summary>
    public enum StationaryDischargeMethod
    { MidSection, MeanSection }

    /// <summary>
    /// Contains types of Track References used in Test Quality Settings like
    /// System, BottomTrack, Gga and Vtg.
    /// </summary>
    public enum TrackReference
    { System, BottomTrack, Gga, Vtg }
}
