/*
 * Names seventeen warning categories valued 0 to 16 in declaration order; None is 0 and so the
 * default.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings
{
    public enum MovingBoatQCWarningsType
    {
        None,
        BatteryVoltage,
        Edge,
        NumberOfCells,
        BottomTrack,
        GpsGga,
        GpsVtg,
        Compass,
        SystemSetup,
        MissingSamples,
        BeamSeparation,
        Transect,
        Temperature,
        Width,
        Area,
        TotalDischarge,
        /// <summary>
        /// A member added after this one takes the next value, 17.
        /// </summary>
        SubstitutedReference,
    }
}
