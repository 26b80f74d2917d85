/*
 * Validates a device configuration's channel geometry and flow settings, returning either a
 * boolean or a localized Lang message where null means the check passed. Positions are
 * cross-section coordinates, with Y across the channel and Z upward. Instrument-position checks
 * test the instrument against an analytic trapezoid, circle or ellipse, or against a polygon built
 * from the custom survey points. The multi-cell checks first reject cells beyond 105% of the
 * maximum range, then test the first and last vertical cell edges and the mirrored skew-beam end
 * point against the channel outline. Only CheckIrregularChannelSize checks the point count before
 * calling Min or Max; the other irregular methods that use them throw InvalidOperationException on
 * an empty custom shape.
 */
using System;
using System.Linq;
using System.Windows;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Various Device configuration related helper functions
    /// </summary>
    public static class DeviceConfigurationHelper
    {
        /// <summary>
        /// CHecks if the instrument currently is placed inside the regular channel shape
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns>
        /// Returns true if the instrument position is inside the boundary of channel shape; otherwise returns false.
        /// </returns>
        public static bool CheckInstrumentInsideRegularShapedChannel(DeviceConfiguration deviceConfiguration)
        {
            // The trapezoid and pipes are centred on Y=0 with the bottom at Z=0; any channel type
            // without a case here, such as Irregular or IrregularPipe, falls through to true.
            switch (deviceConfiguration.ChannelShapeConfiguration.ChannelType)
            {
                case ChannelType.TrapezoidOpen:
                case ChannelType.TrapezoidClosed:
                    // Rejects positions below the bottom, above the stated depth, or with NaN
                    // coordinates or depth; NaN must be tested explicitly because every comparison
                    // with NaN is false and would otherwise let the point pass.
                    if (deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z < 0 || double.IsNaN(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z) || double.IsNaN(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y) || double.IsNaN(deviceConfiguration.ChannelShapeConfiguration.ChannelDepth) || deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z > deviceConfiguration.ChannelShapeConfiguration.ChannelDepth)
                        return false;

                    // Interpolates linearly between the bottom width at Z=0 and the top width at
                    // Z=depth; after the division by depth on the next line it becomes the
                    // half-width at the instrument's height. Example: top 4, bottom 2, depth 2, Z
                    // 1 gives 0.5*(1*4+1*2)=3, and 3/2=1.5.
                    double channelWidth = 0.5 * (deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z * deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth + (deviceConfiguration.ChannelShapeConfiguration.ChannelDepth - deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z) * deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth);
                    // Continuing the example, |Y|=1.2 is inside while |Y|=1.6 is outside; a point
                    // exactly on the sloped wall counts as inside because the test is strictly
                    // greater.
                    if (Math.Abs(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y) > channelWidth / deviceConfiguration.ChannelShapeConfiguration.ChannelDepth)
                        return false;
                    break;

                case ChannelType.RoundPipe:
                    // The circle is centred at (0, radius), so it touches Z=0 at its bottom; a
                    // zero, negative or NaN diameter is rejected as having no interior.
                    double pipeRadius = deviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter / 2;
                    if (pipeRadius <= Double.Epsilon || double.IsNaN(pipeRadius) || double.IsNaN(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z) || double.IsNaN(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y))
                        return false;

                    // Euclidean distance from the centre, with the wall itself counted as inside.
                    // Example: diameter 2 gives radius 1, and (Y 0.6, Z 1.8) lies at
                    // sqrt(0.36+0.64)=1, so it is accepted.
                    if (Math.Sqrt(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y * deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y + (deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z - pipeRadius) * (deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z - pipeRadius)) > pipeRadius)
                        return false;
                    break;

                case ChannelType.EllipsePipe:
                    // Half-axes of an ellipse centred at (0, half-height), touching the bottom at
                    // Z=0.
                    double pipeWidth = deviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth / 2;
                    double pipeHeight = deviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight / 2;
                    if (pipeWidth < Double.Epsilon || pipeHeight < Double.Epsilon || double.IsNaN(pipeWidth) || double.IsNaN(pipeHeight))
                        return false;

                    // Standard ellipse test (Y/a)^2+((Z-b)/b)^2 <= 1. Example: width 4 and height
                    // 2 give a=2 and b=1; (Y 1, Z 1.5) yields 0.25+0.25=0.5, which is inside.
                    if ((deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y * deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y / (pipeWidth * pipeWidth)) + ((deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z - pipeHeight) * (deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z - pipeHeight) / (pipeHeight * pipeHeight)) > 1)
                        return false;

                    break;
            }

            // Reached when the matching shape test passed or the type has no shape test in the
            // switch.
            return true;
        }

        /// <summary>
        /// Calculates the multiple cells fit into the regular channel.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns>A error string if any error occurred; otherwise returns null</returns>
        public static string CheckMultiCellsInsideRegularChannel(DeviceConfiguration deviceConfiguration)
        {
            // Cell edges are distances from the instrument along the vertical beam: the first
            // starts after the blanking distance and the last ends after NumberOfCells cells.
            // Example: blanking 0.1, cell size 0.2 and 5 cells give edges 0.1 and 1.1.
            double firstVelCellEdge = deviceConfiguration.ChannelShapeConfiguration.BlankingDistance;
            double lastVelCellEdge = deviceConfiguration.ChannelShapeConfiguration.BlankingDistance + deviceConfiguration.ChannelShapeConfiguration.CellSize * deviceConfiguration.ChannelShapeConfiguration.NumberOfCells;
            double firstVelCellEdgeSkew = deviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew;
            // Far edge of the skew-beam cells, built from their own blanking distance, cell size
            // and count; it serves as the beam length for both the range check and the projected
            // skew end point.
            double lastVelCellSkewEdge = deviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew + deviceConfiguration.ChannelShapeConfiguration.CellSizeSkew * deviceConfiguration.ChannelShapeConfiguration.NumberOfCellsSkew;

            // calculate beam vector
            Position3D vectorBeam3, vectorXyzV3;
            // The beam at index 2 of BeamInfo is projected to the skew length; the Y and Z parts
            // of the second output become the horizontal and vertical offsets of the skew end from
            // the instrument.
            BeamCalculations.CalculateBeamVector(deviceConfiguration.BeamInfo[2], lastVelCellSkewEdge, out vectorBeam3, out vectorXyzV3);
            double skewCellLengthVelocityY = vectorXyzV3.Y;
            double skewCellLengthVelocityZ = vectorXyzV3.Z;
            // Stays true unless one of the four point tests below fails. Before those tests the
            // range check allows 5% over MaxRange: with MaxRange 1.0 the limit is 1.05, so the 1.1
            // edge from the example above returns the past-range message.
            bool isVelocityCellInsideChannel = true;

            // if last velocity cell after firstvelocity cell exceeds max-range then return as an error
            if (lastVelCellEdge > deviceConfiguration.ChannelShapeConfiguration.MaxRange + (deviceConfiguration.ChannelShapeConfiguration.MaxRange * 0.05) || lastVelCellSkewEdge > deviceConfiguration.ChannelShapeConfiguration.MaxRange + (deviceConfiguration.ChannelShapeConfiguration.MaxRange * 0.05))
                return Lang.DeviceConfiguration_VelocityCellsPastInstrumentRange;

            // The range check runs before this exit, so None and Equation configurations can still
            // get the past-range error, but no geometric cell test is done for them.
            if (deviceConfiguration.ChannelType == ChannelType.None || deviceConfiguration.ChannelType == ChannelType.Equation)
            {
                return null;
            }

            double channelWidth = Math.Max(deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth, deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth);
            double channelDepth = deviceConfiguration.ChannelShapeConfiguration.ChannelDepth;

            // downlooking reverses the direction of the cells
            if (deviceConfiguration.ChannelShapeConfiguration.IqOrientation == IqOrientation.DownLooking)
            {
                // A down-looking instrument's cells extend downward, so the vertical edges and
                // skew offsets are negated; flipping the skew Y offset only swaps the two mirrored
                // tests below and does not change the outcome.
                firstVelCellEdge *= -1;
                lastVelCellEdge *= -1;
                skewCellLengthVelocityY *= -1;
                skewCellLengthVelocityZ *= -1;
            }

            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.EllipsePipe || deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.RoundPipe)
            {
                // Twelve vertices at 30-degree steps around the full outline, stored as Point(X =
                // across, Y = height). Because the vertices lie on the curve, the polygon sits
                // slightly inside it, so points very close to the wall between vertices test as
                // outside.
                Point[] halfPointsCircle = new Point[12];

                // find all 12 points - clockwise - by angle and X,Y coords from circle or ellipse
                if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.RoundPipe)
                {
                    double pipeRadius = deviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter / 2;
                    for (int i = 0; i < 12; i++)
                    {
                        // Example: radius 1 gives i=0 at (1, 1), i=3 at (0, 2) on top and i=9 at
                        // (0, 0) on the bottom, matching the circle centred at (0, radius) used by
                        // the single-point check.
                        double angle = i * 30 * Math.PI / 180;
                        halfPointsCircle[i].Y = pipeRadius * Math.Sin(angle) + pipeRadius;
                        halfPointsCircle[i].X = pipeRadius * Math.Cos(angle);
                    }
                }
                if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.EllipsePipe)
                {
                    double pipeWidth = deviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth / 2;
                    double pipeHeight = deviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight / 2;
                    for (int i = 0; i < 12; i++)
                    {
                        double angle = i * 30 * Math.PI / 180;
                        // Same construction with separate half-axes, so the ellipse spans heights
                        // 0 to the full pipe height and widths -pipeWidth to +pipeWidth.
                        halfPointsCircle[i].Y = pipeHeight * Math.Sin(angle) + pipeHeight;
                        halfPointsCircle[i].X = pipeWidth * Math.Cos(angle);
                    }
                }

                // check for both cells by rotated skew offsets
                if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, lastVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z), halfPointsCircle) || !GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, firstVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z), halfPointsCircle))
                        isVelocityCellInsideChannel = false;

                // Tests the skew end point mirrored to both sides of the instrument at the same
                // height offset; a failure on either side marks the cells as outside.
                if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y + skewCellLengthVelocityY, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z + skewCellLengthVelocityZ), halfPointsCircle) || !GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y - skewCellLengthVelocityY, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z + skewCellLengthVelocityZ), halfPointsCircle))
                        isVelocityCellInsideChannel = false;

            }
            else
            {
                // Every type that is not a pipe uses the trapezoid with bottom corners at Z=0 and
                // top corners at Z=depth, centred on Y=0, built from the top and bottom widths.
                Point[] channelPolyPoints = new Point[4];

                // Assign channel shape four corner points.
                channelPolyPoints[0] = new Point(-deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth / 2, channelDepth);
                channelPolyPoints[1] = new Point(-deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth / 2, 0);
                channelPolyPoints[2] = new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth / 2, 0);
                channelPolyPoints[3] = new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth / 2, channelDepth);

                // check for both cells by rotated skew offsets
                if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, lastVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z), channelPolyPoints) || !GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, firstVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z), channelPolyPoints))
                    isVelocityCellInsideChannel = false;

                if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y + skewCellLengthVelocityY, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z + skewCellLengthVelocityZ), channelPolyPoints) || !GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y - skewCellLengthVelocityY, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z + skewCellLengthVelocityZ), channelPolyPoints))
                    isVelocityCellInsideChannel = false;
            }

            // The flag is only ever cleared, so the cells pass only when all four point tests
            // succeed.
            if (isVelocityCellInsideChannel)
                return null;

            return Lang.DeviceConfiguration_VelocityCellsOutsideChannel;
        }

        /// <summary>
        /// Calculates the multiple cell inside irregular channel.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns></returns>
        public static string CheckMultiCellInsideIrregularChannel(DeviceConfiguration deviceConfiguration)
        {
            // check every combination of cell edges by skew angle for inside channel. if any is not inside, then return the error.

            // calculate left top right bottom of the irregular allowed area
            double minY = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Y);
            double maxY = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Y);
            double minZ = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Z);
            // For IrregularPipe each survey point carries a second height Z2, so the vertical
            // extent covers both Z and Z2.
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                minZ = Math.Min(minZ, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Z2));
            }

            double maxZ = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Z);
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                maxZ = Math.Max(maxZ, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Z2));
            }

            double firstVelCellEdge = deviceConfiguration.ChannelShapeConfiguration.BlankingDistance;
            // Same cell-edge arithmetic as the regular-channel check: blanking distance plus cell
            // size times cell count.
            double lastVelCellEdge = firstVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.CellSize * deviceConfiguration.ChannelShapeConfiguration.NumberOfCells;
            double firstVelCellEdgeSkew = deviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew;
            double lastVelCellSkewEdge = deviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew + deviceConfiguration.ChannelShapeConfiguration.CellSizeSkew * deviceConfiguration.ChannelShapeConfiguration.NumberOfCellsSkew;

            // calculate beam vector
            Position3D vectorBeam3, vectorXyzV3;
            BeamCalculations.CalculateBeamVector(deviceConfiguration.BeamInfo[2], lastVelCellSkewEdge, out vectorBeam3, out vectorXyzV3);
            double skewCellLengthVelocityY = vectorXyzV3.Y;
            double skewCellLengthVelocityZ = vectorXyzV3.Z;
            // Unlike the regular-channel check, only the vertical last edge is range-checked here,
            // and only ChannelType.None skips the geometric tests.
            bool isVelocityCellInsideChannel = true;

            // if last velocity cell after firstvelocity cell exceeds max-range then return as an error
            if (lastVelCellEdge > deviceConfiguration.ChannelShapeConfiguration.MaxRange + (deviceConfiguration.ChannelShapeConfiguration.MaxRange * 0.05))
                return Lang.DeviceConfiguration_VelocityCellsPastInstrumentRange;

            if (deviceConfiguration.ChannelType == ChannelType.None)
            {
                return null;
            }

            // downlooking reverses the direction of the cells
            if (deviceConfiguration.ChannelShapeConfiguration.IqOrientation == IqOrientation.DownLooking)
            {
                firstVelCellEdge *= -1;
                lastVelCellEdge *= -1;
                skewCellLengthVelocityY *= -1;
                skewCellLengthVelocityZ *= -1;
            }

            // check for both cells by rotated skew offsets
            if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, lastVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z),
                            deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe ? deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).Concat(deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.AsEnumerable().Reverse().Select(p => new Point(p.Y, p.Z2))).ToArray() : deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).ToArray()))
                isVelocityCellInsideChannel = false;
            // The polygon is rebuilt identically for each test. For IrregularPipe it walks the
            // points along Z and returns along Z2 in reverse, closing the ring: points (0,0,2),
            // (1,-1,3), (2,0,2) give (0,0),(1,-1),(2,0),(2,2),(1,3),(0,2). For other types the
            // (Y,Z) points are used as they stand.
            if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, firstVelCellEdge + deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z),
                            deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe ? deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).Concat(deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.AsEnumerable().Reverse().Select(p => new Point(p.Y, p.Z2))).ToArray() : deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).ToArray()))
                isVelocityCellInsideChannel = false;

            // The mirrored skew end points are tested against the same polygon, as in the regular
            // check.
            if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y + skewCellLengthVelocityY, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z + skewCellLengthVelocityZ),
                            deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe ? deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).Concat(deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.AsEnumerable().Reverse().Select(p => new Point(p.Y, p.Z2))).ToArray() : deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).ToArray()))
                isVelocityCellInsideChannel = false;
            if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y - skewCellLengthVelocityY, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z + skewCellLengthVelocityZ),
                            deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe ? deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).Concat(deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.AsEnumerable().Reverse().Select(p => new Point(p.Y, p.Z2))).ToArray() : deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).ToArray()))
                isVelocityCellInsideChannel = false;

            // Any one failed test of the four returns the outside-channel message.
            if (isVelocityCellInsideChannel)
                return null;

            return Lang.DeviceConfiguration_VelocityCellsOutsideChannel;
        }

        /// <summary>
        /// Checks the size of the irregular channel.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns>an error string if check fails; otherwise return null</returns>
        public static string CheckIrregularChannelSize(DeviceConfiguration deviceConfiguration)
        {
            // Pipe surveys, where each point supplies both Z and Z2, need 2 to 100 points; other
            // custom shapes need 3 to 200.
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                if (deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Length < 2)
                {
                    return Lang.DeviceConfiguration_Minimumsurveypositions;
                }
                else if (deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Length > 100)
                {
                    // The limit is formatted with the current culture before being inserted into
                    // the localized message.
                    return String.Format(Lang.DeviceConfiguration_Maximumsurveypositions, 100.ToString(System.Globalization.NumberFormatInfo.CurrentInfo));
                }
            }
            else
            {
                if (deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Length < 3)
                {
                    return Lang.DeviceConfiguration_Minimumpoints;
                }
                else if (deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Length > 200)
                {
                    return String.Format(Lang.DeviceConfiguration_Maximumpoints, 200.ToString(System.Globalization.NumberFormatInfo.CurrentInfo));
                }
            }

            // The count checks above guarantee a non-empty list here, so Min and Max cannot throw
            // for lack of points. Example: Y from -3 to 998 spans 1001, which exceeds the 1000
            // limit.
            double minY = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Y);
            double maxY = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Y);
            if (maxY - minY > 1000.0)
                return Lang.DeviceConfiguration_Channeltoowide;

            double minZ = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Z);
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                minZ = Math.Min(minZ, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Z2));
            }

            double maxZ = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Z);
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                maxZ = Math.Max(maxZ, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Z2));
            }
            // The vertical span includes Z2 for pipes; for example Z from 0 to 60 with Z2 reaching
            // 101 spans 101, over the 100 limit.
            if (maxZ - minZ > 100.0)
                return Lang.DeviceConfiguration_Channeltoodeep;

            return null;
        }

        /// <summary>
        /// Checks the points of the irregular channel.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <param name="y">The y.</param>
        /// <returns></returns>
        public static string CheckIrregularChannelPoints(DeviceConfiguration deviceConfiguration, out double y)
        {
            // Non-irregular types pass without inspection and report y=0.
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType != ChannelType.Irregular && deviceConfiguration.ChannelShapeConfiguration.ChannelType != ChannelType.IrregularPipe)
            {
                y = 0.0;
                return null;
            }
            
            // prev2Y holds only the first Y and prevY the previous point's Y; the direction is
            // fixed by the first two points, and equal or falling first values count as
            // descending.
            double prevY = 0.0;
            double prev2Y = 0.0;
            bool is_ascending = false;
            for (int i = 0; i < (deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape).Length; i++)
            {
                double thisY = (deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape)[i].Y;

                switch (i)
                {
                    case 0:
                        prev2Y = thisY;
                        break;
                    case 1:
                        double val = thisY;
                        if (prev2Y < val)
                        {
                            is_ascending = true;
                        }
                        break;
                }

                // From the third point on, every step must follow that direction. Example: Y 0, 1,
                // 0.5 is ascending from the first pair, so at the third point 1 > 0.5 returns the
                // ascending-order message with y=0.5.
                if (i > 1)
                {
                    if (is_ascending)
                    {
                        if (prevY > thisY)
                        {
                            y = thisY;
                            return Lang.DeviceConfiguration_YAscendingOrder;
                        }
                    }
                    else
                    {
                        if (prevY < thisY)
                        {
                            y = thisY;
                            return Lang.DeviceConfiguration_YDescendingOrder;
                        }
                    }
                }
                // Runs after the direction check, so nearly equal neighbours, which pass the
                // direction test, are caught here. Example: Y 0 then 0.0005 differ by less than
                // 0.001 and return the identical-values message with y=0.0005.
                if (i > 0)
                {
                    if (Math.Abs(prevY - thisY) < 0.001)
                    {
                        y = thisY;
                        return Lang.DeviceConfiguration_YMustNotBeIdentical;
                    }
                }
                prevY = thisY;
            }
            // Empty lists, single points and fully ordered lists all end here with y=0.
            y = 0.0;
            return null;
        }

        /// <summary>
        /// Checks the instument inside irregular channel.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns>
        ///   returns true if instrument is inside irregular channel. otherwise return false.
        /// </returns>
        public static bool CheckInstrumentInsideIrregularShapedChannel(DeviceConfiguration deviceConfiguration)
        {
            // Needs a non-empty custom shape, since Min, Max, First and Last all throw on an empty
            // one.
            double minY = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Y);
            double maxY = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Y);
            double minZ = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Z);
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                minZ = Math.Min(minZ, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Min(p => p.Z2));
            }

            double maxZ = deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Z);
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                maxZ = Math.Max(maxZ, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Max(p => p.Z2));
            }

            // Bounding-box rejection before the polygon test; for pipes the box spans both Z and
            // Z2.
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y < minY || deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y > maxY || deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z < minZ || deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z > maxZ)
                return false;

            // For open irregular channels with Y ascending, the survey line is closed by a box one
            // unit beyond the extremes: out to maxY+1, up to maxZ+1, across to minY-1, then down
            // to the first point's height. Example: points (0,2),(1,0),(2,2) add
            // (3,2),(3,3),(-1,3),(-1,2), and the instrument at (1,1) is inside. Pipes use the Z/Z2
            // ring.
            if (!GlobalUtilities.CheckPointInsidePolygon(new Point(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y, deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z), deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe ? deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).Concat(deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.AsEnumerable().Reverse().Select(p => new Point(p.Y, p.Z2))).ToArray() : deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Select(p => new Point(p.Y, p.Z)).Concat(new Point[] { new Point(maxY + 1, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Last().Z), new Point(maxY + 1, maxZ + 1), new Point(minY - 1, maxZ + 1), new Point(minY - 1, deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.First().Z) }).ToArray()))
                return false;
            return true;
        }

        /// <summary>
        /// Checks the area equations.
        /// </summary>
        /// <param name="deviceConfiguration">The device configuration.</param>
        /// <returns> an error string if any error occurred and null if no error occurred</returns>
        public static string CheckAreaEquations(DeviceConfiguration deviceConfiguration)
        {
            // Only the Equation channel type is validated; every other type passes.
            if (deviceConfiguration.ChannelShapeConfiguration.ChannelType != ChannelType.Equation)
            {
                return null;
            }

            // Between one and eight equations are allowed.
            if (deviceConfiguration.ChannelShapeConfiguration.AreaEquations.Length == 0)
                return Lang.DeviceConfiguration_Noequationsdefined;
            if (deviceConfiguration.ChannelShapeConfiguration.AreaEquations.Length > 8)
                return Lang.DeviceConfiguration_Toomanyequations;

            AreaEquation prevEquation = null;
            foreach (AreaEquation equation in deviceConfiguration.ChannelShapeConfiguration.AreaEquations)
            {
                // Each equation needs MinStage below MaxStage; equal values are rejected too.
                if (equation.MinStage >= equation.MaxStage)
                {
                    return Lang.DeviceConfiguration_Mixmaxstagesnotvalid;
                }

                // An equation whose three constants are all exactly zero is rejected.
                if (equation.ConstantA == 0 && equation.ConstantB == 0 && equation.ConstantC == 0)
                {
                    return Lang.DeviceConfiguration_Allconstantszero;
                }

                // Bands must follow each other in array order, with a gap or overlap of at most
                // 0.01 at each join. Example: [0,1] then [1.005,2] passes, while [0,1] then
                // [1.02,2] fails.
                if (prevEquation != null && Math.Abs(prevEquation.MaxStage - equation.MinStage) > 0.01)
                {
                    return Lang.DeviceConfiguration_StageEquationsNotConsecutive;
                }
                prevEquation = equation;
            }

            return null;
        }

        /// <summary>
        /// Check if provided channel type is closed channel
        /// </summary>
        /// <param name="channelType"></param>
        /// <returns></returns>
        public static bool IsClosedChannel(ChannelType channelType)
        {
            // Exactly four types count as closed: both round and elliptic pipes, the closed
            // trapezoid and the irregular pipe.
            return channelType == ChannelType.RoundPipe || channelType == ChannelType.EllipsePipe || channelType == ChannelType.TrapezoidClosed || channelType == ChannelType.IrregularPipe;
        }

        /// <summary>
        /// Checks if provided deviceConfiguration is supported with the MeanVelocityEquationType selected by user or not
        /// </summary>
        /// <param name="deviceConfiguration"></param>
        /// <returns></returns>
        public static bool IsMeanVelocityEquationTypeSupported(DeviceConfiguration deviceConfiguration)
        {
            // With skew beams disabled, Theoretical is never supported, and Index is refused when
            // IndexVelocityType is one of the five listed; any other combination falls through to
            // the general rules.
            if (deviceConfiguration.DisableSkewBeams)
            {
                if (deviceConfiguration.DisableSkewBeams && deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType == MeanVelocityEquationType.Theoretical)
                {
                    return false;
                }
                else if (deviceConfiguration.DisableSkewBeams && deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType == MeanVelocityEquationType.Index)
                {
                    if (deviceConfiguration.FlowSettingsConfiguration.IndexVelocityType == IndexVelocityType.AllVx ||
                        deviceConfiguration.FlowSettingsConfiguration.IndexVelocityType == IndexVelocityType.Beam3 ||
                        deviceConfiguration.FlowSettingsConfiguration.IndexVelocityType == IndexVelocityType.Beam4 ||
                        deviceConfiguration.FlowSettingsConfiguration.IndexVelocityType == IndexVelocityType.VxBeam3 ||
                        deviceConfiguration.FlowSettingsConfiguration.IndexVelocityType == IndexVelocityType.VxBeam4)
                    {
                        return false;
                    }
                }
            }
            // Reached for every configuration not rejected by the skew-beam rules above.
            return IsMeanVelocityEquationTypeSupported(deviceConfiguration.IqType,
                                                       deviceConfiguration.IsEliteOptionEnabled,
                                                       deviceConfiguration.ChannelType,
                                                       deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType);
        }


        /// <summary>
        /// Check whether the provided MeanVelocityEquationType is supported with channel type selected by user or not
        /// </summary>
        /// <param name="iqType"></param>
        /// <param name="isEliteOptionEnabled"></param>
        /// <param name="channelType"></param>
        /// <param name="equationType"></param>
        /// <returns></returns>
        public static bool IsMeanVelocityEquationTypeSupported(IqType iqType, bool isEliteOptionEnabled, ChannelType channelType, MeanVelocityEquationType equationType)
        {
            // if channel-type is none, return true always
            if (channelType == ChannelType.None)
            {
                return true;
            }

            // Without the Elite option Index is never supported, and other methods are supported
            // only in TrapezoidOpen or Irregular channels.
            if (!isEliteOptionEnabled)
            {
                if (equationType == MeanVelocityEquationType.Index)
                    return false;

                if (channelType == ChannelType.TrapezoidOpen || channelType == ChannelType.Irregular)
                    return true;

                return false;
            }
            // Elite Pipe instruments accept Index in any channel and non-Index methods only in
            // closed channels. Example: Theoretical in RoundPipe returns true, but in
            // TrapezoidOpen it returns false.
            if (iqType == IqType.Pipe)
            {
                if (equationType == MeanVelocityEquationType.Index)
                    return true;

                if (IsClosedChannel(channelType))
                    return true;

                else
                    return false;
            }

            // Open-channel (base) models with Elite accept Index anywhere and other methods only in open
            // channels.
            if (iqType == IqType.OpenChannel)
            {
                if (isEliteOptionEnabled)
                {
                    if (equationType == MeanVelocityEquationType.Index)
                        return true;

                    if (!IsClosedChannel(channelType))
                        return true;

                    if (IsClosedChannel(channelType) && equationType == MeanVelocityEquationType.Index)
                        return true;

                    return false;
                }
            }

            // Any other instrument type is unsupported once the channel type is not None.
            return false;
        }
    }
}
