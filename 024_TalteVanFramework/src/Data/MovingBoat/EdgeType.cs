namespace TalteVan.Framework.Data.MovingBoat
{
    /// <summary>
    /// Contains Edge Methods to be used for data collection in moving boat.
    /// The available options are UserEstimate, VerticalBank and Slope.
    /// </summary>
    public enum EdgeMethod
    { UserEstimate, VerticalBank, Slope }

    /// <summary>
    /// Contains Edge Types to be used for data collection in moving boat.
    /// The available options are LeftBank and RightBank.
    /// </summary>
    public enum EdgeType
    { LeftBank, RightBank }

    /// <summary>
    /// None means the moving-bed correction is not applied.
    /// </summary>
    public enum MovingBedCorrectionType
    { None, Loop, Smba }

    /// <summary>
    /// Ordered as the stages of one moving-boat measurement, from Idle to Finish.
    /// </summary>
    public enum MovingBoatSampleType
    { Idle, Preview, StartEdge, TransectSection, Loop, Smba, EndEdge, Finish }
}
