using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay;

namespace TalteVan.UI.Controls.D3Charting
{
    /// <summary>
    /// Basic graph class that makes it easy to create custom graphs.  Derived
    /// classes merely need to implement <see cref="BitmapBasedGraph.ConstructImageAsync"/>
    /// and the visualization will be updated as necessary.
    /// </summary>
    public abstract class CustomGraphBase : BitmapBasedGraph, ICustomGraph
    {
        /// <summary>
        /// Forces a refresh of this graph.  This may cause the graph to redraw, depending on
        /// whether any changes have occurred since the last update.
        /// </summary>
        public void ScheduleRefreshGraph()
        {
            // Once disposed, a refresh request does nothing, so no redraw starts after disposal.
            if (IsDisposed)
            {
                return;
            }
            UpdateVisualization();
        }

        /// <summary>
        /// Creates a new blank image, which is useful to return
        /// from a graph's <see cref="BitmapBasedGraph.ConstructImage"/>
        /// method if the graph has no effective drawing surface.
        /// </summary>
        /// <returns>Image with 1x1 pixel that has no positive dimension.</returns>
        protected static BitmapSource NewBlankImage()
        {
            return new BitmapRenderer(1, 1).ToBitmapSource();
        }

        /// <summary>
        /// Abstracted conversion from x data coordinate onto the pixel coordinate of this plotter.
        /// </summary>
        /// <param name="x">The X data coordinate.</param>
        /// <param name="dataRect">The data rectangle.</param>
        /// <param name="outputRect">The output rectangle.</param>
        /// <returns>Returns the pixel equivalent of the X data coordinate.</returns>
        public static double DataToPixelX(double x, DataRect dataRect, Rect outputRect)
        {
            // Linear map from data X to pixels. With XMin 0, width 10, Left 50 and output width
            // 100, x=5 gives 100. A zero-width data rect gives Infinity or NaN instead of an
            // exception.
            double pixelX = outputRect.Left + outputRect.Width * (x - dataRect.XMin) / dataRect.Width;
            return pixelX;
        }

        /// <summary>
        /// Abstracted conversion from y data coordinate onto the pixel coordinate of this plotter.
        /// </summary>
        /// <param name="y">The Y data coordinate.</param>
        /// <param name="dataRect">The data rectangle.</param>
        /// <param name="outputRect">The output rectangle.</param>
        /// <returns>Returns the pixel equivalent of the Y data coordinate.</returns>
        public static double DataToPixelY(double y, DataRect dataRect, Rect outputRect)
        {
            // Screen Y grows downward, so the value is measured up from the bottom edge. With YMin
            // 0, height 10 and an output rect from 0 to 200, y=10 maps to 0 (top) and y=0 maps to
            // 200.
            double pixelY = outputRect.Bottom - outputRect.Height * (y - dataRect.YMin) / dataRect.Height;
            return pixelY;
        }

        /// <summary>
        /// Abstracted conversion from (x,y) data coordinates onto the pixel coordinates of this plotter.
        /// </summary>
        /// <param name="x">The X data coordinate.</param>
        /// <param name="y">The Y data coordinate.</param>
        /// <param name="dataRect">The data rectangle.</param>
        /// <param name="outputRect">The output rectangle.</param>
        /// <returns>The pixel equivalent point of the (x,y) data coordinate pair.</returns>
        public static PointF DataToPixelCoordinates(double x, double y, DataRect dataRect, Rect outputRect)
        {
            // These must stay the same as the formulas in DataToPixelX and DataToPixelY, so both
            // paths place points identically.
            double pixelX = outputRect.Left + outputRect.Width * (x - dataRect.XMin) / dataRect.Width;
            double pixelY = outputRect.Bottom - outputRect.Height * (y - dataRect.YMin) / dataRect.Height;
            // Narrowing to float keeps only about seven significant digits.
            return new PointF((float)pixelX, (float)pixelY);
        }

        /// <summary>Contains whether this instance is disposed.</summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>Disposes as requested.</summary>
        /// <param name="disposing">The flag requesting disposal.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Set on both the Dispose and finalizer paths. Calling it again has no further effect.
            IsDisposed = true;
        }

        /// <summary>Destructor method.</summary>
        ~CustomGraphBase()
        {
            // Finalizer calls Dispose(false)
            Dispose(false);
        }

        /// <summary>Constructor method.</summary>
        protected CustomGraphBase()
        {
        }

    }
}
