/*
 * Names sixteen text parameters, valued 0 to 15 in declaration order.
 */
namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public enum MovingBoatTextParameterType
    {
        /// <summary>
        /// SampleNumber is 0, so an unset field of this type reads as SampleNumber.
        /// </summary>
        SampleNumber,
        SampleTime,
        SampleType,
        UseBottomTrack,
        DisabledBeams,
        WaterProfilingType,
        TrackReferenceType,
        DepthReferenceType,
        LatitudeType,
        LongitudeType,
        RawGpsStrings,
        VelocityCorrectionFactor,
        VelocityMethod,
        BottomTrackPingType,
        FlowAngleCorrection,
        StationSamples
    }
}
