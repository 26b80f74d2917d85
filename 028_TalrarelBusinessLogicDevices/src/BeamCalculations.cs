/*
 * Turns a beam's configuration into a 3D line segment. The start is the beam's offset, and the end
 * is that offset plus a spherical-to-cartesian displacement. Angles go straight into Math.Sin and
 * Math.Cos, so they must be radians. Elevation acts as the angle from the +Z axis: azimuth 0,
 * elevation π/2 and range 10 give a delta of about (10, 0, 0), while elevation 0 gives (0, 0, 10).
 */
using System;
using Talrarel.Globals.Structures;

namespace Talrarel.BusinessLogic.Devices
{
    public static class BeamCalculations
    {
        public static void CalculateBeamVector(BeamInfoConfiguration beam, out Position3D startPoint, out Position3D endPoint)
        {            
            var azimuthRadians = beam.BeamAzimuth;
            var elevationRadians = beam.BeamElevation;
            var maximumRange = beam.BeamMaximumRange;

            //convert spherical to cartesian coordinates
            var deltaX = (float)(maximumRange * Math.Sin(elevationRadians) * Math.Cos(azimuthRadians));
            var deltaY = (float)(maximumRange * Math.Sin(elevationRadians) * Math.Sin(azimuthRadians));
            // Each delta is cast to float before it is added to the double offsets, so the end
            // point carries float precision in its displacement.
            var deltaZ = (float)(maximumRange * Math.Cos(elevationRadians));

            startPoint = new Position3D(beam.BeamOffsetX, beam.BeamOffsetY, beam.BeamOffsetZ);
            endPoint = new Position3D(beam.BeamOffsetX + deltaX, beam.BeamOffsetY + deltaY, beam.BeamOffsetZ + deltaZ);
        }

        /// <summary>
        /// Same computation, but the segment length is the caller's range instead of
        /// BeamMaximumRange.
        /// </summary>
        public static void CalculateBeamVector(BeamInfoConfiguration beam, double range, out Position3D startPoint, out Position3D endPoint)
        {
            var azimuthRadians = beam.BeamAzimuth;
            var elevationRadians = beam.BeamElevation;
            var maximumRange = range;

            //convert spherical to cartesian coordinates
            var deltaX = (float)(maximumRange * Math.Sin(elevationRadians) * Math.Cos(azimuthRadians));
            var deltaY = (float)(maximumRange * Math.Sin(elevationRadians) * Math.Sin(azimuthRadians));
            var deltaZ = (float)(maximumRange * Math.Cos(elevationRadians));

            startPoint = new Position3D(beam.BeamOffsetX, beam.BeamOffsetY, beam.BeamOffsetZ);
            endPoint = new Position3D(beam.BeamOffsetX + deltaX, beam.BeamOffsetY + deltaY, beam.BeamOffsetZ + deltaZ);
        }
    }
}
