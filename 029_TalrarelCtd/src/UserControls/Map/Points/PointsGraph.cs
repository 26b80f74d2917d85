/*
 * Renders cast file locations as a bitmap layer on the map. Each frame reads a snapshot of the
 * file list and converts lon/lat linearly to pixels inside the visible data rectangle. It draws
 * either one marker per file or, when Clusterer allows clustering at the current zoom, the
 * clusters it builds for that frame. Clusters are drawn in two passes so their count labels land
 * above every single marker and cluster circle. ScheduleRefreshGraph triggers a new frame through
 * UpdateVisualization.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Map.CoordinateConversions;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;
using Talrarel.Ctd.UserControls.Charts.Colors;
using Talrarel.Globals;
using Point = System.Windows.Point;

namespace Talrarel.Ctd.UserControls.Map.Points
{
    public sealed class PointsGraph : BitmapBasedGraph
    {
        public const int ClusterCellSizePixels = 30;
        private const float PointSize = 12;
        private const float SpotSampleSize = 12;
        private const float DeletedFilePointSize = 10f;
        private const float MinClusterSizePixels = 1.5f * PointSize;
        private const float MaxClusterSizePixels = 50f;

        /// <summary>
        /// DataRect takes x, y, width and height. This one spans longitudes -180 to 180 and
        /// latitudes from -MaxLatitude to +MaxLatitude.
        /// </summary>
        public static readonly DataRect WorldExtent = new DataRect(-180, -WebMercator.MaxLatitude, 360, 2*WebMercator.MaxLatitude);

        private readonly MapControlModel _mapControlModel;

        public PointsGraph(MapControlModel mapControlModel)
        {
            _mapControlModel = mapControlModel;
            // Sets the layer's content bounds to the whole world extent.
            SetValue(Viewport2D.ContentBoundsProperty, WorldExtent);
        }

        public void ScheduleRefreshGraph()
        {
            UpdateVisualization();
        }

        protected override BitmapSource RenderFrame(DataRect dataRect, Rect output)
        {
            // Pixel sizes are rounded up, so an 800.4-wide output gives an 801-pixel bitmap; the
            // renderer is disposed after ToBitmapSource copies out the result.
            using (var renderer = new BitmapRenderer((int)Math.Ceiling(output.Width), (int)Math.Ceiling(output.Height)))
            {
                // Reads through ThreadSafeListSnapshot, and the setting is read once, so every
                // file in this frame sees the same list and the same up-cast flag.
                ReadOnlyCollection<FileModel> files = _mapControlModel.FileListModel.ThreadSafeListSnapshot;
                bool displayUpCastLocation = AppSettings.MapDisplayUpCastLocation;

                // Clusterer decides from the visible data width against the output width whether
                // clustering applies at this zoom.
                bool clusteringOk = Clusterer.IsZoomOkForClusterDrawing(dataRect.Width, output.Width);
                if (clusteringOk)
                {
                    Cluster[,] clusterArray = Clusterer.BuildClusters(files, dataRect, output);

                    // 1) Draw single points and cluster borders.
                    foreach (Cluster cluster in clusterArray)
                    {
                        // Only clusters without a parent are drawn. A one-point cluster is drawn
                        // as a normal file marker; larger ones get only their circle in this pass.
                        if (cluster != null && cluster.Parent == null)
                        {
                            if (cluster.NumberOfPoints == 1)
                            {
                                DrawFile(cluster.File, renderer, dataRect, output, displayUpCastLocation);
                            }
                            else
                            {
                                DrawCluster(cluster, renderer, dataRect, output, false);
                            }
                        }
                    }

                    // 2) Draw the actual cluster circles [within which the number appears] after (on top of) the single points.
                    foreach (Cluster cluster in clusterArray)
                    {
                        // The second pass draws only labels, so a neighbouring single marker drawn
                        // in pass one cannot cover a count.
                        if (cluster != null && cluster.Parent == null && cluster.NumberOfPoints != 1)
                        {
                            DrawCluster(cluster, renderer, dataRect, output, true);
                        }
                    }
                }
                else
                {
                    // Draw single points only.
                    foreach (FileModel file in files)
                    {
                        DrawFile(file, renderer, dataRect, output, displayUpCastLocation);
                    }
                }

                return renderer.ToBitmapSource();
            }
        }

        private static void DrawFile(FileModel file, BitmapRenderer renderer, DataRect dataRect, Rect output, bool displayUpCastLocation)
        {
            // An OverflowException raised while drawing is swallowed, so only this file's marker
            // is lost and the frame continues.
            try
            {
                // A file without a primary location is not drawn at all.
                if (file.D3Location1 == null)
                {
                    return;
                }
                Point lonLat = file.D3Location1.Value;
                // A file is drawn if either location lies in the view, so an up-down cast whose up
                // location is visible still draws even when its primary point is off screen.
                if (!dataRect.Contains(lonLat))
                {
                    if (file.D3Location2 == null || !dataRect.Contains(file.D3Location2.Value))
                    {
                        return;
                    }
                }

                // Linear mapping: with output Left 0 and Width 800, and XMin -10 with Width 20,
                // longitude 0 maps to 0 + 800 * 10 / 20 = 400.
                double screenX = output.Left + (output.Width * (lonLat.X - dataRect.XMin) / dataRect.Width);
                // Y is flipped because screen y grows downward: Bottom 600 and Height 600, with
                // YMin 40 and Height 10, put latitude 45 at 600 - 300 = 300.
                double screenY = output.Bottom - (output.Height * (lonLat.Y - dataRect.YMin) / dataRect.Height);

                FileColors fileColors = FileColors.FileCastTypeColors[file.CastType];

                bool isChartDisplayed = file.IsChartDisplayed;
                int chartColorIndex = file.ChartColorIndex;
                // ChartColors is indexed by chartColorIndex further down, so a displayed chart
                // with a negative index skips the file instead.
                if (isChartDisplayed && chartColorIndex < 0)
                {
                    // Can happen when we modify charts while following GPS, which results in draw backs.
                    return;
                }

                if (!file.IsMarkedAsDeleted)
                {
                    // The up-cast line and dot are drawn only for non-deleted up-down casts, and
                    // only when the setting is on and a second location exists.
                    if (displayUpCastLocation && file.CastType == CastTypes.UpDown)
                    {
                        if (file.D3Location2 != null)
                        {
                            Point upCast = file.D3Location2.Value;

                            double screenUpCastX = output.Left + (output.Width * (upCast.X - dataRect.XMin) / dataRect.Width);
                            double screenUpCastY = output.Bottom - (output.Height * (upCast.Y - dataRect.YMin) / dataRect.Height);

                            // Line from Down cast to Up cast.
                            double distX = screenUpCastX - screenX;
                            double distY = screenUpCastY - screenY;
                            double dist = Math.Sqrt(distX*distX + distY*distY);
                            // Points within 2 pixels of each other get no line or up-cast dot.
                            if (dist > 2)
                            {
                                // Shortens the line so it stops PointSize/2 short of the up-cast
                                // centre. At a distance of 30 the factor is 1 - 6/30 = 0.8, so the
                                // line is 24 pixels long and ends just outside the 10-pixel dot.
                                double factor = 1 - PointSize/2 / dist;
                                double newScreenUpCastX = screenX + distX * factor;
                                double newScreenUpCastY = screenY + distY * factor;

                                // Pen precedence is chart colour if a chart is displayed, then the
                                // selected-file colour, then the cast type colour.
                                renderer.Graphics.DrawLine(isChartDisplayed ? FileColors.ChartColors[chartColorIndex].MapDrawingPen
                                                                            : file.IsSelected ? FileColors.DefaultSelectedFileColors.MapDrawingPen
                                                                                              : fileColors.MapDrawingPen,
                                                           (float) screenX, (float) screenY, (float) newScreenUpCastX, (float) newScreenUpCastY);

                                // Up cast dot.
                                renderer.Graphics.DrawEllipse(isChartDisplayed ? FileColors.ChartColors[chartColorIndex].MapDrawingPen
                                                                               : file.IsSelected ? FileColors.DefaultSelectedFileColors.MapDrawingPen
                                                                                                 : fileColors.MapDrawingPen,
                                                         (float) (screenUpCastX - DeletedFilePointSize/2),
                                                         (float) (screenUpCastY - DeletedFilePointSize/2),
                                                         DeletedFilePointSize, DeletedFilePointSize);
                            }
                        }
                    }
                }

                // Down cast location.
                if (file.IsMarkedAsDeleted)
                {
                    // Deleted files show as a 10-pixel X in the deleted colour whatever their cast
                    // type.
                    renderer.Graphics.DrawLine(FileColors.FileMarkedAsDeletedColors.MapDrawingPen,
                        (float)(screenX - DeletedFilePointSize / 2), (float)(screenY - DeletedFilePointSize / 2), (float)(screenX + DeletedFilePointSize / 2), (float)(screenY + DeletedFilePointSize / 2));
                    renderer.Graphics.DrawLine(FileColors.FileMarkedAsDeletedColors.MapDrawingPen,
                        (float)(screenX + DeletedFilePointSize / 2), (float)(screenY - DeletedFilePointSize / 2), (float)(screenX - DeletedFilePointSize / 2), (float)(screenY + DeletedFilePointSize / 2));
                }
                else if (file.CastType == CastTypes.Spot)
                {
                    // Spot casts are filled 12-pixel squares; every other non-deleted cast is a
                    // filled 12-pixel circle.
                    renderer.Graphics.FillRectangle(fileColors.MapDrawingBrush,
                                                    (float)(screenX - SpotSampleSize / 2),
                                                    (float)(screenY - SpotSampleSize / 2),
                                                    SpotSampleSize, SpotSampleSize);
                }
                else
                {
                    renderer.Graphics.FillEllipse(fileColors.MapDrawingBrush,
                                                  (float) (screenX - PointSize/2),
                                                  (float) (screenY - PointSize/2),
                                                  PointSize, PointSize);
                }

                // The selection overlay is drawn over the base marker. Deleted files get the X
                // again with the wide pen, spot casts a 15-pixel square, and up-down casts a
                // 13-pixel outline. Any other cast type gets a filled 16-pixel circle.
                if (file.IsSelected)
                {
                    if (file.IsMarkedAsDeleted)
                    {
                        renderer.Graphics.DrawLine(FileColors.FileMarkedAsDeletedColors.MapDrawingPenWide,
                            (float)(screenX - DeletedFilePointSize / 2), (float)(screenY - DeletedFilePointSize / 2), (float)(screenX + DeletedFilePointSize / 2), (float)(screenY + DeletedFilePointSize / 2));
                        renderer.Graphics.DrawLine(FileColors.FileMarkedAsDeletedColors.MapDrawingPenWide,
                            (float)(screenX + DeletedFilePointSize / 2), (float)(screenY - DeletedFilePointSize / 2), (float)(screenX - DeletedFilePointSize / 2), (float)(screenY + DeletedFilePointSize / 2));
                    }
                    else if (file.CastType == CastTypes.Spot)
                    {
                        renderer.Graphics.FillRectangle(isChartDisplayed ? FileColors.ChartColors[chartColorIndex].MapDrawingBrush
                                                                         : FileColors.DefaultSelectedFileColors.MapDrawingBrush,
                                                        (float) (screenX - (SpotSampleSize + 3)/2),
                                                        (float) (screenY - (SpotSampleSize + 3)/2),
                                                        SpotSampleSize + 3, SpotSampleSize + 3);
                    }
                    else if (file.CastType == CastTypes.UpDown)
                    {
                        renderer.Graphics.DrawEllipse(isChartDisplayed ? FileColors.ChartColors[chartColorIndex].MapDrawingPenWide
                                                                       : FileColors.DefaultSelectedFileColors.MapDrawingPenWide,
                                                      (float) (screenX - (PointSize + 1)/2),
                                                      (float) (screenY - (PointSize + 1)/2),
                                                      PointSize + 1, PointSize + 1);
                    }
                    else
                    {
                        renderer.Graphics.FillEllipse(isChartDisplayed ? FileColors.ChartColors[chartColorIndex].MapDrawingBrush
                                                                       : FileColors.DefaultSelectedFileColors.MapDrawingBrush,
                                                      (float) (screenX - (PointSize + 4)/2),
                                                      (float) (screenY - (PointSize + 4)/2),
                                                      PointSize + 4, PointSize + 4);
                    }
                }
            }
            catch (OverflowException) {}
        }

        /// <summary>
        /// labelDraw picks the pass: false draws the circle and selection ring, true draws only the
        /// count text.
        /// </summary>
        private static void DrawCluster(Cluster cluster, BitmapRenderer renderer, DataRect dataRect, Rect output, bool labelDraw)
        {
            try
            {
                // The cluster is centred on the middle of its members' bounding box, not on their
                // mean position.
                double lon = (cluster.MinX + cluster.MaxX) / 2;
                double lat = (cluster.MinY + cluster.MaxY) / 2;
                double screenX = output.Left + (output.Width * (lon - dataRect.XMin) / dataRect.Width);
                double screenY = output.Bottom - (output.Height * (lat - dataRect.YMin) / dataRect.Height);

                // The diameter grows with the point count; see GetClusterSize.
                double clusterSize = GetClusterSize(cluster.NumberOfPoints);

                if (!labelDraw)
                {
                    // Circle(s) [one per cluster].
                    renderer.Graphics.FillEllipse(FileColors.ClusterColors.MapDrawingBrush,
                                                  (float)(screenX - clusterSize / 2),
                                                  (float)(screenY - clusterSize / 2),
                                                  (float)clusterSize, (float)clusterSize);

                    // Selection of one or more points within the cluster.
                    if (cluster.HasSelected)
                    {
                        // The ring uses the partially-selected pen when selected and unselected
                        // files are mixed, and the wide selection pen when every file in the
                        // cluster is selected.
                        renderer.Graphics.DrawEllipse(cluster.HasUnselected ? FileColors.PartiallySelectedClusterPen : FileColors.DefaultSelectedFileColors.MapDrawingPenWide,
                            (float) (screenX - clusterSize / 2),
                            (float) (screenY - clusterSize / 2),
                            (float)clusterSize, (float)clusterSize);
                    }
                }
                else
                {
                    // Cluster count label(s).  Covered by circle(s) [one per cluster] unless drawn after above circle drawing.
                    string clusterCountString = cluster.NumberOfPoints.ToString(NumberFormatInfo.CurrentInfo);
                    // The measured text size centres the label on the cluster centre; the extra
                    // -0.5 shifts it half a pixel left.
                    SizeF clusterCountStringSize = renderer.Graphics.MeasureString(clusterCountString, FileColors.ClusterFont);
                    renderer.Graphics.DrawString(clusterCountString, FileColors.ClusterFont, FileColors.ClusterFontColors.MapDrawingBrush,
                                                (float) (screenX - clusterCountStringSize.Width / 2 - 0.5),
                                                (float) (screenY - clusterCountStringSize.Height / 2 - 0));
                }
            }
            catch (OverflowException) {}
        }

        /// <summary>
        /// Diameter is 18 * log10(10 + n), capped at 50. Two points give 18 * log10(12) ≈ 19.4 and
        /// 90 points give 18 * 2 = 36. The cap first applies at n = 590, where 600 points' worth of
        /// log gives ≈ 50.007; counts of 1 or less return PointSize.
        /// </summary>
        public static double GetClusterSize(int numberOfPoints)
        {
            if (numberOfPoints <= 1)
            {
                return PointSize;
            }
            double size = 18.0 * Math.Log10(10 + numberOfPoints);
            if (size > 50.0)
            {
                size = 50.0;
            }
            return size;
        }
    }
}
