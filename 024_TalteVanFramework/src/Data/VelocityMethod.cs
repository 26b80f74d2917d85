namespace TalteVan.Framework.Data
{
    /// <summary>
    /// Velocity calculation method used at a location
    /// </summary>
    public enum VelocityMethod
    {
        /// <summary>
        /// No velocity calculation done
        /// </summary>
        None,
        /// <summary>
        /// Depth only velocity measurements at the location
        /// </summary>
        DepthOnly,
        /// <summary>
        /// Manual velocity measurements provided by the user
        /// </summary>
        ManualEntry,
        /// <summary>
        /// 6/10ths of the depth
        /// </summary>
        SixTenths,
        /// <summary>
        /// Average velocity at 2/10 and 8/10 of the depth
        /// </summary>
        TwoTenthsEightTenths,
        /// <summary>
        /// Average velocity at 2/10, 6/10 and 8/10 of the depth
        /// </summary>
        TwoTenthsSixTenthsEightTenths,
        /// <summary>
        /// Velocity at 5/10 of the depth
        /// </summary>
        FiveTenths,
        /// <summary>
        /// Kreps method velocity measurements
        /// </summary>
        Kreps,
        /// <summary>
        /// Average of five velocity measurements
        /// </summary>
        FivePoint,
        /// <summary>
        /// Average of six velocity measurements
        /// </summary>
        SixPoint,
        /// <summary>
        /// Velocity curve measured along the vertical
        /// </summary>
        VerticalVelocityCurve,
        EightyPercent,
        BottomTrackVelocity,
        FourTenthsPointSixProfile,
        FourTenthsPointSixAndPointEightProfile,
        TenTwoSixSevenZero
    }
}
