using System;
using System.Collections.ObjectModel;
using System.Windows;
using Talrarel.Ctd.SharedModels.Files;
using Microsoft.Research.DynamicDataDisplay;

namespace Talrarel.Ctd.UserControls.Map.Points
{
    /// <summary>
    /// Groups points into screen-sized grid cells so that nearby casts are drawn as one marker.
    /// </summary>
    public class Clusterer
    {
        #region Public Static Methods
        
        /// <summary>
        /// build array of points clusters
        /// </summary>
        public static Cluster[,] BuildClusters(ReadOnlyCollection<FileModel> files, DataRect dataRect, Rect output)
        {
            /*
             Make grid of cells with sizes of 30x30 px that will represent the squares where points will group.
             Build the grid from the min and max x and y of the visible area.
             Go through all points, calculate to which grid cell they belong and make a cluster for each grid cell.
             For each cluster try to merge the clusters of neighbour cells, first with a distance of 0.7 x 30 px,
             then with 1.0 x 30 px and finally with 1.3 x 30 px.
             */

            
            var cellSizeX = dataRect.Width*30.0/output.Width;
            // Cell size is 30 px in map units; for example, 360 units across 1200 px gives 9 units
            // per cell.
            var cellSizeY = dataRect.Height*30.0/output.Height;

            // The grid starts one cell before the visible minimum, aligned to whole cells, so
            // points just off the edge can still merge.
            var minX = cellSizeX*(Math.Floor(dataRect.XMin/cellSizeX) - 1.0);
            var minY = cellSizeY*(Math.Floor(dataRect.YMin/cellSizeY) - 1.0);

            // One extra cell past the visible maximum, matching the margin on the minimum side.
            var numberOfCellsX = (int) Math.Ceiling((dataRect.XMax-minX)/cellSizeX) + 1;
            var numberOfCellsY = (int)Math.Ceiling((dataRect.YMax - minY) / cellSizeY) + 1;

            var clusters = new Cluster[numberOfCellsX,numberOfCellsY];

            foreach (var file in files)
            {
                if (file.D3Location1.HasValue)
                {
                    var p = file.D3Location1.Value;
                    // Points outside the grid range are skipped rather than clamped into it.
                    var x = (int) ((p.X - minX)/cellSizeX);

                    if (x >= 0 && x < numberOfCellsX)
                    {
                        var y = (int) ((p.Y - minY)/cellSizeY);

                        if (y >= 0 && y < numberOfCellsY)
                        {
                            if (clusters[x, y] == null)
                            {
                                clusters[x, y] = new Cluster(file);
                            }
                            else
                            {
                                clusters[x, y].AddFile(file);
                            }
                        }
                    }
                }
            }
            
            // The factors 0.7, 1.0 and 1.3 are used; the 1.31 limit allows for floating-point
            // drift in the repeated +0.3 steps.
            for (var mergeDistanceFactor = 0.7;mergeDistanceFactor <= 1.31;mergeDistanceFactor+=0.3)
            {
                for (var i = 0; i < numberOfCellsY; i++)
                {
                    for (var j = 0; j < numberOfCellsX; j++)
                    {
                        if (clusters[j, i] != null)
                        {
                            // Only forward neighbours plus the lower-left and upper-right
                            // diagonals are checked, so each neighbour pair is visited once per
                            // pass.
                            CheckMergeClusters(clusters, j, i,j-1,i+1, numberOfCellsX, numberOfCellsY, cellSizeX, cellSizeY, mergeDistanceFactor);
                            CheckMergeClusters(clusters, j, i,j,i+1, numberOfCellsX, numberOfCellsY, cellSizeX, cellSizeY, mergeDistanceFactor);
                            CheckMergeClusters(clusters, j, i,j+1,i-1, numberOfCellsX, numberOfCellsY, cellSizeX, cellSizeY, mergeDistanceFactor);
                            CheckMergeClusters(clusters, j, i,j+1,i, numberOfCellsX, numberOfCellsY, cellSizeX, cellSizeY, mergeDistanceFactor);
                            CheckMergeClusters(clusters, j, i,j+1,i+1, numberOfCellsX, numberOfCellsY, cellSizeX, cellSizeY, mergeDistanceFactor);
                        }
                    }
                }
            }

            return clusters;
        }

        private static void CheckMergeClusters(Cluster[,] clusters, int x1, int y1, int x2, int y2, int numberOfCellsX,
                                               int numberOfCellsY, double cellSizeX, double cellSizeY, double mergeDistanceFactor)
        {
            if (x2 < 0 || x2 >= numberOfCellsX || y2 < 0 || y2 >= numberOfCellsY)
            {
                return;
            }

            if (clusters[x2, y2] == null)
            {
                return;
            }

            // The merge thresholds are the cell size scaled by the current factor.
            clusters[x1, y1].AddCluster(clusters[x2, y2], cellSizeX*mergeDistanceFactor, cellSizeY*mergeDistanceFactor);
        }

        /// <summary>
        /// Clusters are drawn only while a 30 px cell spans more than 0.0005 map units; when zoomed
        /// in further, single points are hit-tested directly.
        /// </summary>
        public static bool IsZoomOkForClusterDrawing(double dataWidth , double controlWidthInPixels)
        {
            return (30.0*dataWidth / controlWidthInPixels)>0.0005;
        }

        #endregion Public Static Methods
    }
}
