/*
 * Turns one moving-boat sample into a straight-line track displacement. For each of the two axes
 * it picks a velocity and an elapsed time, taken either from the composite spatial track or from
 * the chosen bottom-track or GPS reference, then multiplies the two.
 */
using System;
using TalteVan.Framework.Data;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public static class TrackDistanceData
    {
        public static TalteVan.Framework.Data.XyData GetTrackDistanceData(MovingBoatSampleModel sampleModel,
            TrackReference trackReference, CoordinateSystem coordinateSystem, bool useCompositeTracks)
        {
            var velocity = new double[2];
            var elapsedTime = 0.0;

            // Index 0 feeds x and index 1 feeds y. Elapsed time comes from the same source on both
            // passes, so the second pass only repeats it.
            for (var iDir = 0; iDir < 2; iDir++)
            {
                // Composite tracks ignore the track reference and coordinate system, so an
                // unhandled reference does not throw here.
                if (useCompositeTracks)
                {
                    velocity[iDir] =
                        sampleModel.RiverData.RiverMoving.PResult.SpatialTrack.VelocityInMs[iDir];
                    elapsedTime =
                        sampleModel.RiverData.RiverMoving.PResult.SpatialTrack.ElapsedTimeInSec;
                }
                else
                {
                    switch (trackReference)
                    {
                        case TrackReference.BottomTrack:
                            // Indexed first by the coordinate system's integer value, then by
                            // axis.
                            velocity[iDir] =
                                sampleModel.RiverData.RiverMoving.BottomVelocity[(int)coordinateSystem, iDir];
                            elapsedTime =
                                sampleModel.RiverData.RiverMoving.Duration.TotalSeconds;
                            break;
                        case TrackReference.Gga:
                            velocity[iDir] =
                                sampleModel.RiverData.RiverMoving.GpsGgaVelocity[iDir];
                            elapsedTime =
                                sampleModel.RiverData.RiverMoving.GpsGgaDuration.TotalSeconds;
                            break;
                        case TrackReference.Vtg:
                            velocity[iDir] =
                                sampleModel.RiverData.RiverMoving.GpsVtgVelocity[iDir];
                            elapsedTime =
                                sampleModel.RiverData.RiverMoving.GpsVtgDuration.TotalSeconds;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }
            }
            // Example: velocities 0.5 and -0.2 over 120 seconds give x = 60 and y = -24.
            double x = velocity[0] * elapsedTime;
            double y = velocity[1] * elapsedTime;
            return new XyData(x: x, y: y);
        }
    }
}
