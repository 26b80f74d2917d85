using System.Collections.Generic;

namespace TalteVan.Framework.UI.Charting.Drawing
{
    /// <summary>
    /// Class that provides useful methods related to <see cref="IGraphicRenderer"/> rendering.
    /// </summary>
    public static class GraphicRendererUtilities
    {
        /// <summary>
        /// Cuts a polyline in as many (small) polylines as necessary to intersect with the borders of an optional area.
        /// </summary>
        /// <param name="polyline">The polyline to cut.</param>
        /// <param name="rendererWidth">Width of the renderer.</param>
        /// <param name="rendererHeight">Height of the renderer.</param>
        /// <param name="keepOutsideTopPointsForRiverBottomDrawing">If set to <c>true</c>, will keep the points outside the top block.</param>
        /// <returns>A set of polylines resulting from cutting the original polyline.</returns>
        public static IEnumerable<FloatPoint[]> PolylineSplitIntoSectionsAndOptimize(IList<FloatPoint> polyline,
            int rendererWidth, int rendererHeight, bool keepOutsideTopPointsForRiverBottomDrawing = false)
        {
            // When there are more points than pixel columns, sections are collected and returned
            // only after the whole input has been scanned. The sections and their order are the
            // same in either mode.
            var mergeSegments = polyline.Count > rendererWidth;
            List<FloatPoint[]> segmentsToMerge = mergeSegments ? new List<FloatPoint[]>() : null;
            var section = new List<FloatPoint>();
            // Starting as outside on every side makes the first point always begin a new section
            // rather than join an imaginary previous one.
            var previousPointOutsideLeft = true;
            var previousPointOutsideTop = true;
            var previousPointOutsideRight = true;
            var previousPointOutsideBottom = true;
            foreach (var point in polyline)
            {
                // Necessary if we are using NaN values to determine what to draw.
                var isNanPoint = (double.IsNaN(point.X) || double.IsNaN(point.Y));
                // Determine the type of location of this point.
                var pointOutsideLeft = isNanPoint || point.X < 0;
                // With the river-bottom option, points above the top edge count as inside, so
                // profiles that rise past the top stay connected.
                var pointOutsideTop = isNanPoint || !keepOutsideTopPointsForRiverBottomDrawing && point.Y < 0;
                var pointOutsideRight = isNanPoint || point.X > rendererWidth;
                var pointOutsideBottom = isNanPoint || point.Y > rendererHeight;
                // Check to see whether we need to cut the polyline in 2 sections.
                if (previousPointOutsideLeft && pointOutsideLeft ||
                    previousPointOutsideTop && pointOutsideTop ||
                    previousPointOutsideRight && pointOutsideRight ||
                    previousPointOutsideBottom && pointOutsideBottom)
                {
                    // The current point is outside the area.
                    if (section.Count > 1)
                    {
                        // The data is sufficient to make a line.
                        if (mergeSegments)
                        {
                            segmentsToMerge.Add(section.ToArray());
                        }
                        else
                        {
                            yield return section.ToArray();
                        }
                    }
                    section.Clear();
                    // An outside point starts the next section, because the following segment may
                    // enter the area from it. A NaN point starts nothing and acts as a gap.
                    if (!isNanPoint)
                    {
                        section.Add(new FloatPoint(point.X, point.Y));
                    }
                }
                else
                {
                    // The current point is inside the area.
                    if (!isNanPoint)
                    {
                        section.Add(new FloatPoint(point.X, point.Y));
                    }
                    else if (section.Count > 1 || (section.Count == 1 && !(previousPointOutsideLeft || previousPointOutsideTop || previousPointOutsideRight || previousPointOutsideBottom)))
                    {
                        // The data is sufficient to make a line.
                        if (mergeSegments)
                        {
                            segmentsToMerge.Add(section.ToArray());
                        }
                        else
                        {
                            yield return section.ToArray();
                        }
                        // A section that is not emitted is kept, so a later valid point continues
                        // it.
                        section.Clear();
                    }
                }
                // Flags are always updated, including for NaN points, which count as outside on
                // all sides and force a cut at the next point.
                previousPointOutsideLeft = pointOutsideLeft;
                previousPointOutsideTop = pointOutsideTop;
                previousPointOutsideRight = pointOutsideRight;
                previousPointOutsideBottom = pointOutsideBottom;
            }
            // The data is sufficient to make a line.
            if (section.Count > 1 || (section.Count == 1 && !(previousPointOutsideLeft || previousPointOutsideTop || previousPointOutsideRight || previousPointOutsideBottom)))
            {
                if (mergeSegments)
                {
                    segmentsToMerge.Add(section.ToArray());
                }
                else
                {
                    yield return section.ToArray();
                }
            }
            // Yield the merged Segments?
            if (!mergeSegments)
            {
                // In non-merge mode every section has already been yielded during the scan.
                yield break;
            }
            foreach (var s in segmentsToMerge)
            {
                yield return s;
            }
        }
    }
}
