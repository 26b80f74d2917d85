using TalteVan.Framework.Reports;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Contains types of Coordinate Systems.
    /// The available options are Beam, Xyz and Enu.
    /// </summary>
    public enum CoordinateSystem
    { Beam, Xyz, Enu }

    /// <summary>
    /// Tells whether data is collected while the boat moves across the river or at fixed stations.
    /// </summary>
    public enum DataCollectionProcess
    { MovingBoat, Stationary }

    /// <summary>
    /// Contains the Reference types from which the depth is sourced.
    /// The available options are VerticalBeam and BottomTrack.
    /// </summary>
    public enum DepthReference
    { VerticalBeam, BottomTrack }

    /// <summary>
    /// Contains types of Extrapolation Methods.
    /// The available options are Constant, PowerFit, ThreePointSlope and NoSlip.
    /// </summary>
    public enum ExtrapolationMethod
    { Constant, PowerFit, ThreePointSlope, NoSlip }

    /// <summary>
    /// Contains information about the source of heading data
    /// </summary>
    public enum HeadingSource
    { InternalCompass, GpsCompass }

    /// <summary>
    /// A site template that can be saved to a property bag and can build a report of its settings.
    /// </summary>
    public interface ISiteTemplate : IPropertyBagSerializable
    {
        DataCollectionProcess Process { get; }

        /// <summary>
        /// The three flags control which groups of items the report includes.
        /// </summary>
        Report GetReportEx(ReportFormat reportFormat, bool enableSessionSpecificData, bool enableDataCollectionControls, bool enableDiagnosticsParameters);
    }

    /// <summary>
    /// Three-valued, so an unknown state is kept distinct from a definite No.
    /// </summary>
    public enum IsSubsectionStatus
    { Yes, No, Unknown }

    /// <summary>
    /// Contains the options available to set the type of the
    /// partial profile that you are using.
    /// The available options are Full, NumberOfCells and Fraction.
    /// </summary>
    public enum ProfilePartType
    { Full, NumberOfCells, Fraction }

    /// <summary>
    /// NotPerformed is kept apart from Failed, so a test that was skipped is not reported as a
    /// failure.
    /// </summary>
    public enum SystemTestItemResult
    { NotPerformed, Passed, Failed }

    /// <summary>
    /// Contains the track reference used in the calculation,
    /// The available options are System, BottomTrack, Gga and Vtg.
    /// </summary>
    public enum TrackReference
    { System, BottomTrack, Gga, Vtg }
}
