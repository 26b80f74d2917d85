/*
 * Bundles a river sample with its step type and a discharge result, which is either newly created
 * and cleared or passed in and shared by reference.
 */
using TalteVan.Framework.Data.RawSample.River;

namespace TalteVan.Framework.Calculations
{
    public class RiverData
    {
        public bool UseBottomTrack { get; set; } = true;
        /// <summary>
        /// Starts at -1, which no array index can take.
        /// </summary>
        public int DisabledBeamIndex = -1;

        public RiverData(RiverSample sample, ProcessRiverState.MovingBoatStepType stepType)
        {
            RawDataSample = sample;
            StepType = stepType;
            RiverMoving = new RiverMovingDischarge();
            // Reset is needed here because the discharge constructor leaves its velocity arrays
            // null.
            RiverMoving.Reset();
        }

        public RiverSample RawDataSample { get; }
        public ProcessRiverState.MovingBoatStepType StepType { get; }
        public RiverMovingDischarge RiverMoving { get; }

        public RiverData(RiverSample stationaryRiverSample, RiverMovingDischarge stationaryRiverMoving,
            ProcessRiverState.MovingBoatStepType stepType = ProcessRiverState.MovingBoatStepType.MovingBoatStartEdge)
        {
            RawDataSample = stationaryRiverSample;
            StepType = stepType;
            RiverMoving = stationaryRiverMoving;
        }
    }
}
