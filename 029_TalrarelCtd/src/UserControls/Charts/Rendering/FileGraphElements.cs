/*
 * Builds and caches the chart points for one file on one chart, reading the axis measurements from
 * the chart's Graph and the sample list type from AppSettings. The Points getter turns the chosen
 * samples (raw, spot, processed, down or up) into ChartPoints in display units, tags each with a
 * ChartPointType, and records their bounding DataRect. A version counter makes the cache lazy:
 * ClearPoints only bumps the current version, and the next read of Points recomputes. A result is
 * stored only if no ClearPoints happened during its calculation, so a stale result still reaches
 * its caller but is never cached.
 */
using System;
using System.Collections.Generic;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.Charts;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;

namespace Talrarel.Ctd.UserControls.Charts.Rendering
{
    /// <summary>
    /// Point types (not necessarily one for each chart point/coordinate)
    /// </summary>
    enum ChartPointType
    {
        /// <summary>
        /// The single sample of a spot cast, added when the file's cast type is Spot.
        /// </summary>
        SpotSample,

        /// <summary>
        /// Processed sample
        /// </summary>
        Processed,

        /// <summary>
        /// Down sample
        /// </summary>
        Down,

        /// <summary>
        /// Up sample
        /// </summary>
        Up,

        /// <summary>
        /// Raw sample
        /// </summary>
        Raw,

        /// <summary>
        /// Raw sample that was discarded by user
        /// </summary>
        Deleted
    }

    /// <summary>
    /// Stores graph elements for a file.
    /// </summary>
    class FileGraphElements
    {
        #region Public Properties

        public FileModel FileModel { get; private set; }

        #endregion

        #region Private Fields

        private readonly ChartElementModel _chartElementModel;
        /// <summary>
        /// Version the cache has to match; it starts at 1 so it differs from the calculation
        /// version's default of 0, and the first read computes points.
        /// </summary>
        private int _currentPointsArrayVersion = 1;
        /// <summary>
        /// Version whose result is held in _points and DataRect; when it equals
        /// _currentPointsArrayVersion the cache is valid.
        /// </summary>
        private int _pointsArrayCalculationVersion;
        private ChartPoint[] _points;

        #endregion

        #region Public Methods

        public FileGraphElements(ChartElementModel chartElementModel, FileModel fileModel)
        {
            _chartElementModel = chartElementModel;
            FileModel = fileModel;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Bounds of the last cached points; set only when a calculation is stored, and Empty when
        /// that calculation produced no points.
        /// </summary>
        public DataRect DataRect { get; private set; }

        /// <summary>
        /// Invalidates the cache without rebuilding it; for example, versions 3 and 3 become 4 and
        /// 3, so the next Points read recomputes.
        /// </summary>
        public void ClearPoints()
        {
            _currentPointsArrayVersion++;
        }

        /// <summary>
        /// Array of chart points to be drawn (may contain duplicated points).
        /// </summary>
        public ChartPoint[] Points
        {
            get
            {
                // The version is captured at the start so that a ClearPoints during the
                // calculation can be detected before caching.
                var callingPointsArrayVersion = _currentPointsArrayVersion;
                if (_pointsArrayCalculationVersion == callingPointsArrayVersion)
                    return _points;

                Graph graph = _chartElementModel.Graph;
                SampleListType sampleListType = AppSettings.ChartsSampleListType;

                // The common axis measurement goes on whichever axis IsCommonAxisHorizontal
                // selects, and the individual measurement goes on the other.
                ICtdMeasurement hAxis = graph.IsCommonAxisHorizontal
                                            ? graph.CommonAxisCtdMeasurement
                                            : graph.IndividualAxisCtdMeasurement;

                ICtdMeasurement vAxis = graph.IsCommonAxisHorizontal
                                            ? graph.IndividualAxisCtdMeasurement
                                            : graph.CommonAxisCtdMeasurement;

                bool isVerticalAxisReversed = graph.IsVerticalAxisReversed;

                CtdDiskFileInfo info = FileModel.FileInfoNotThreadSafe;
                CastProperties castProperties = FileModel.CastPropertiesNotThreadSafe;
                // Missing file info or cast properties yields null without touching the cache or
                // DataRect, so the next read tries again.
                if (info == null || castProperties == null)
                    return null;

                var points = new List<ChartPoint>();

                // If either axis measurement is invalid for the sample list type, no points are
                // added and the cached DataRect becomes Empty.
                if (BusinessLogicUtilities.CheckIsValidMeasurementForSampleListType(vAxis, sampleListType) &&
                    BusinessLogicUtilities.CheckIsValidMeasurementForSampleListType(hAxis, sampleListType))
                {
                    // Raw mode ignores the cast type and includes samples the user discarded,
                    // tagging them Deleted instead of Raw.
                    if (sampleListType == SampleListType.Raw)
                    {
                        foreach (CtdSample sample in info.RawSamples)
                            points.Add(GetChartPoint(hAxis,
                                                     vAxis,
                                                     isVerticalAxisReversed,
                                                     sample,
                                                     castProperties,
                                                     sample.IsDiscardedByUser ? ChartPointType.Deleted : ChartPointType.Raw));
                    }
                    else if (info.CastType != CtdFileHeaderCastType.Header)
                    {
                        // Header casts were excluded just above; a spot cast contributes its spot
                        // sample only when one exists.
                        if (info.CastType == CtdFileHeaderCastType.Spot)
                        {
                            if (info.SpotSample != null)
                                points.Add(GetChartPoint(hAxis, vAxis, isVerticalAxisReversed, info.SpotSample,
                                                         castProperties, ChartPointType.SpotSample));
                        }
                        else
                        {
                            if (sampleListType == SampleListType.Processed)
                            {
                                foreach (CtdSample sample in info.ProcessedSamples)
                                    points.Add(GetChartPoint(hAxis, vAxis, isVerticalAxisReversed, sample,
                                                             castProperties, ChartPointType.Processed));
                            }
                            else
                            {
                                // Down and up lists are appended separately, so DownAndUp yields
                                // all down samples first and then all up samples.
                                if (sampleListType == SampleListType.DownOnly ||
                                    sampleListType == SampleListType.DownAndUp)
                                {
                                    foreach (CtdSample sample in info.DownSamples)
                                        points.Add(GetChartPoint(hAxis, vAxis, isVerticalAxisReversed, sample,
                                                                 castProperties, ChartPointType.Down));
                                }

                                if (sampleListType == SampleListType.UpOnly ||
                                    sampleListType == SampleListType.DownAndUp)
                                {
                                    foreach (CtdSample sample in info.UpSamples)
                                        points.Add(GetChartPoint(hAxis, vAxis, isVerticalAxisReversed, sample,
                                                                 castProperties, ChartPointType.Up));
                                }

                                // In service mode, DownAndUp also appends the processed samples
                                // after the down and up ones.
                                if (sampleListType == SampleListType.DownAndUp &&
                                    BusinessLogicConstants.IsServiceModeEnabled)
                                {
                                    foreach (CtdSample sample in info.ProcessedSamples)
                                        points.Add(GetChartPoint(hAxis, vAxis, isVerticalAxisReversed, sample,
                                                                 castProperties, ChartPointType.Processed));
                                }
                            }
                        }
                    }
                }

                // Starting the minimums at MaxValue and the maximums at MinValue lets the first
                // point set all four bounds.
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;

                foreach (ChartPoint point in points)
                {
                    if (minX > point.X) minX = point.X;
                    if (minY > point.Y) minY = point.Y;
                    if (maxX < point.X) maxX = point.X;
                    if (maxY < point.Y) maxY = point.Y;
                }

                // minX still at MaxValue means no points were added. Example: points (1, 5) and
                // (4, -2) give DataRect(1, -2, 3, 7).
                var rect = (minX == double.MaxValue) ? DataRect.Empty : new DataRect(minX, minY, maxX - minX, maxY - minY);

                var res = points.ToArray();
                // Cache only if ClearPoints was not called in the meantime; otherwise the fresh
                // array is still returned, but the next read recomputes.
                if (_currentPointsArrayVersion == callingPointsArrayVersion)
                {
                    _points = res;
                    _pointsArrayCalculationVersion = callingPointsArrayVersion;
                    DataRect = rect;
                }
                return res;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each axis measurement computes its value from the sample and cast properties in base
        /// units, and that value is then converted to the axis display unit.
        /// </summary>
        private static ChartPoint GetChartPoint(ICtdMeasurement horizontalAxis,
                                                ICtdMeasurement verticalAxis,
                                                bool isVerticalAxisReversed,
                                                CtdSample sample,
                                                CastProperties castProperties,
                                                ChartPointType pointType)
        {
            // Every point type, processed samples included, gets values calculated from the sample
            // on both axes.
            double x = horizontalAxis.DisplayUnit.ConvertFromBaseUnit(horizontalAxis.CalculateFromSample(sample, castProperties));

            double y = verticalAxis.DisplayUnit.ConvertFromBaseUnit(verticalAxis.CalculateFromSample(sample, castProperties));
            // A reversed vertical axis negates the value, so 10 becomes -10 and larger values plot
            // lower.
            if (isVerticalAxisReversed)
                y = -y;

            return new ChartPoint(x, y, pointType);
        }

        #endregion
    }
}
