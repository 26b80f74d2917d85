namespace TalteVan.Framework.Data.Stationary
{
    /// <summary>
    /// Contains types of Discharge Methods.
    /// This enum should correspond to DischargeMethod used in RS5 RiverSide.
    /// </summary>
    public enum DischargeMethod
    {
        MidSection,
        MeanSection
    }

    /// <summary>
    /// Represents the measurement quality type for a stationary point measurement
    /// </summary>
    public enum MeasurementQualityType
    {
        NotSpecified,
        Poor,
        Fair,
        Good,
        Excellent
    }

    /// <summary>
    /// Represents the type of a stationary station
    /// </summary>
    public enum StationType
    {
        OpenWater,
        Ice,
        IslandEdge,
        LeftBank,
        RightBank
    }

    /// <summary>
    /// Represents the condition of the water surface. Values of this type correspond
    /// to the ranging method and subsequent ensemble interval used for each measurement.
    /// </summary>
    public enum SurfaceConditionMethod
    {
        OpenWater,
        Ice,
        IceAndSlush
    }

    /// <summary>
    /// Chezys derives the coefficient, while Manual uses a value the user enters.
    /// </summary>
    public enum VelocityCoefficientMethod
    {
        Manual,
        Chezys
    }

    /// <summary>
    /// Represents how station velocities are represented in the UI.
    /// The velocity magnitude and track angle are based on a cross-stream/streamwise
    /// reference that is calculated when the session is stored, and is not modifiable via
    /// the API. Because cross-streamwise coordinates are subject to changes, the UI must
    /// check the current system coordinate when displaying the data.
    /// </summary>
    public enum VelocityMethod
    {
        AzimuthOrEnu,
        FixedOrXyz,
        Magnitude
    }
}
