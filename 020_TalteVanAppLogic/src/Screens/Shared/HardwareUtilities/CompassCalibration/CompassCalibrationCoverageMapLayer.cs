/*
 * Paints a compass calibration coverage grid onto a chart, with heading across and pitch or roll
 * up, plus optional recent sample points and a pair of horizontal lines that mark the good tilt
 * band. Each draw reads the shared CompassCalibrationCoverageMap cell by cell. It turns data
 * coordinates into screen coordinates through a CoordinateConverter built from the renderer and
 * the axis context. The layer listens to its CompassCalibrationDataModel and marks its content
 * changed when the changed property name passes the IsNullOrValue check for SampleCount. The
 * constructor attaches that handler and Dispose removes it.
 */
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Globals;
using System.ComponentModel;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration
{
    public class CompassCalibrationCoverageMapLayer : LayerBase
    {
        /// <summary>
        /// Tilt band passed in by the data model; when it IsUndefined, as it is for real-time data,
        /// no band lines are drawn.
        /// </summary>
        private readonly Range _goodRange;
        private readonly bool _drawPoints;

        /// <summary>
        /// Thresholds on a cell's point count: a cell below MinimalCoveragePoints is left
        /// unpainted, and the green color is picked only for counts strictly above
        /// GoodCoveragePoints.
        /// </summary>
        public const int MinimalCoveragePoints = 1;
        public const int GoodCoveragePoints = 5;


        public CompassCalibrationCoverageMapLayer(string name, CompassCalibrationDataModel calibrationDataModel,
            CompassCalibrationCoverageMap coverageMap, Range goodRange, bool drawPoints) :
            base(name, VerticalAxisSide.Right, true)
        {
            CalibrationData = calibrationDataModel;
            CoverageMap = coverageMap;
            _goodRange = goodRange;
            _drawPoints = drawPoints;
            // While subscribed, the model holds a reference to this layer until Dispose detaches
            // the handler.
            CalibrationData.PropertyChanged += DataChanged;
        }

        public CompassCalibrationDataModel CalibrationData { get; }

        public CompassCalibrationCoverageMap CoverageMap { get; }

        private void DataChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only changes that pass the IsNullOrValue check against "SampleCount" request a
            // redraw, so a change to CalibrationErrorExaggeration leaves this layer alone.
            if (GlobalUtilities.IsNullOrValue(eventArgs.PropertyName, "SampleCount"))
            {
                SetContentChanged();
            }
        }

        /// <summary>
        /// The two cell colors are 24-bit RGB and go through Colors.FromRgb before use, while the
        /// point colors are handed to the renderer as they are, with a leading alpha byte.
        /// </summary>
        private const uint BadCoverageColor = 0xCCCCCC;
        private const uint MinimalCoverageColor = 0x00FF00;
        private const uint LatestPointColor = 0xFFFF0000;

        public override void InternalDrawAndKnownRangeProcessing(IGraphicRenderer renderer, VerticalAxisConfiguration context,
            out XyRange lastKnownRange, bool doNotDrawJustUpdateLastKnownRange)
        {
            lastKnownRange = new XyRange(0, -90, 360, 90);   // Exact dimensions: it is important that eventual delta lines are cut to the screen boundaries
            if (doNotDrawJustUpdateLastKnownRange) return;
            var converter = new CoordinateConverter(renderer, context);
            uint badCoverageColor32 = Colors.FromRgb(BadCoverageColor);
            uint minimalCoverageColor32 = Colors.FromRgb(MinimalCoverageColor);
            // Each cell spans CellWidth by CellHeight from MinX and MinY, and the rectangle gets
            // the cell's left, upper, right and lower data edges in that order. With the constants
            // above, a count of 0 leaves the cell empty, 1 to 5 paints it grey and 6 or more
            // paints it green.
            for (int column = 0; column < CoverageMap.HorizontalCellCount; column++)
                for (int row = 0; row < CoverageMap.VerticalCellCount; row++)
                    if (CoverageMap[column, row] >= MinimalCoveragePoints)
                        renderer.FillRectangle(CoverageMap[column, row] > GoodCoveragePoints ? minimalCoverageColor32 : badCoverageColor32,
                            converter.ConvertX(column * CoverageMap.CellWidth + CoverageMap.MinX),
                            converter.ConvertY(row * CoverageMap.CellHeight + CoverageMap.MinY + CoverageMap.CellHeight),
                            converter.ConvertX(column * CoverageMap.CellWidth + CoverageMap.MinX + CoverageMap.CellWidth),
                            converter.ConvertY(row * CoverageMap.CellHeight + CoverageMap.MinY));
            if (_drawPoints)
            {
                int count = CoverageMap.Points.Count;
                // At most the last 1000 points are drawn, and this loop skips index 0. With 1500
                // points, i runs from 500 to 1499; with one point the loop does not run at all.
                for (int i = System.Math.Max(1, count - 1000); i < count; i++)
                {
                    int ps = i == count - 1 ? 4 : 2;
                    if (i == count - 1)
                    {
                        // Point 0 is drawn in red at the larger size, and only during the
                        // iteration for the newest point, so it appears once at least two points
                        // exist.
                        var point0 = converter.Convert(CoverageMap.Points[0]);
                        renderer.FillRectangle(0xFFFF0000, point0.X - ps, point0.Y - ps, point0.X + ps, point0.Y + ps);
                    }
                    var point = converter.Convert(CoverageMap.Points[i]);
                    uint color = (uint)(i == count - 1 ? LatestPointColor : 0xFF0000FF);
                    renderer.FillRectangle(color, point.X - ps, point.Y - ps, point.X + ps, point.Y + ps);
                }
            }
            // Two full-width red lines mark the good band's Min and Max on the vertical axis.
            if (!_goodRange.IsUndefined)
            {
                for (int index = 0; index < 2; index++)
                {
                    float y = converter.ConvertY(index == 0 ? _goodRange.Min : _goodRange.Max);
                    renderer.DrawLine(0xFFFF0000, 2f, false, 0.0f, y, renderer.Width, y);
                }
            }
        }

        /// <summary>
        /// Single legend entry built from the layer label; DrawLegend below paints nothing for it.
        /// </summary>
        public override int GetLegendItemCount()
        {
            return 1;
        }

        public override LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer, int itemIndex)
        {
            return LegendUtilities.GetDefaultLegendInfo(this, itemIndex, Label, renderer);
        }

        public override void DrawLegend(IGraphicRenderer renderer, int itemIndex, int left, int top,
            int labelWidth, int dataWidth, int height)
        {
        }

        protected override void Dispose(bool isDisposing)
        {
            // The handler is detached only when isDisposing is true, and base disposal always
            // receives true.
            if (isDisposing) CalibrationData.PropertyChanged -= DataChanged;
            base.Dispose(true);
        }
    }
}
