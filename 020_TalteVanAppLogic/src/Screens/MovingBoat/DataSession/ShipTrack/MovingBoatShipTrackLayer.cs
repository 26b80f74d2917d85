/*
 * Draws the boat's path for one track reference as a polyline, with one mean-velocity arrow per
 * sample, optionally rotated so the survey runs along the horizontal axis. The static
 * GlobalExtractRangeAndData walks the samples, sums track distances into positions, collects
 * velocities, computes the rotation and derives the data range. The draw override uses that output
 * both to report the known range and to paint the track, the arrows and the selected-sample
 * marker. It also keeps the rotation it drew with for GetLastDrawnRotationRadians.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;

using Range = TalteVan.Framework.UI.Charting.Tools.Range;
using TrackReference = TalteVan.Framework.Data.TrackReference;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;

public sealed class MovingBoatShipTrackLayer : MovingBoatLayerBase, IShipTrackLayer
{
    private readonly uint _color;
    private readonly TrackReference _trackReference;
    private readonly bool _useUtm;
    private readonly bool _useCompositeTrack;
    private readonly bool _orientToSurveyDirection;
    
    /// <summary>
    /// Rotation used by the latest real draw; it stays 0 until one happens and is not updated by
    /// range-only passes.
    /// </summary>
    private double _lastDrawnRotationRadians;

    public MovingBoatShipTrackLayer(ChartModel chart, MovingBoatDisplayDataModel displayData, MovingBoatSampleType sampleType, TrackReference trackReference, bool useUtm, uint color,
        bool orientToSurveyDirection) :
        base(trackReference.Translate(), chart, displayData, sampleType, VerticalAxisSide.Left, false, true, false)
    {
        _color = color;
        _trackReference = trackReference;
        _useUtm = useUtm;
        // Composite tracks are used only when the setup enables them and this layer shows the
        // system's configured track reference.
        _useCompositeTrack = displayData.Measurement.TransectSetup.CalculationThresholds.UseCompositeTracks && _trackReference == displayData.Measurement.TransectSetup.SystemConfiguration.TrackReference;
        _orientToSurveyDirection = orientToSurveyDirection;
    }

    public double GetLastDrawnRotationRadians()
    {
        return _lastDrawnRotationRadians;
    }

    private void ExtractRangeAndData(out XyRange range, out List<XyData>? locationData, out List<XyData>? velocityData, out int selectedSampleIndex, out XyData latLonStart, bool includeData, out double dataRotation)
    {
        GlobalExtractRangeAndData(Measurement, _trackReference, _useUtm, _useCompositeTrack, SampleType, out range, out locationData, out velocityData,
            out selectedSampleIndex, out latLonStart, includeData, true, _orientToSurveyDirection, out dataRotation);
    }

    /// <summary>
    /// Positions come back with one more point than velocities: positions[0] is the start, and
    /// velocity k belongs to the segment ending at positions[k+1]. selectedSampleIndex comes back
    /// relative to the first sample of the requested type.
    /// </summary>
    public static void GlobalExtractRangeAndData(MovingBoatAdcpMeasurementModel measurement, TrackReference trackReference, bool useUtm, bool useCompositeTracks,
        MovingBoatSampleType? sampleType, out XyRange range, out List<XyData>? locationData, out List<XyData>? velocityData, out int selectedSampleIndex, out XyData latLonStart, 
        bool includeData, bool convertToDisplayUnits, bool orientToSurveyDirection, out double dataRotation)
    {
        range = XyRange.Undefined;
        selectedSampleIndex = -1;
        latLonStart = XyData.UndefinedValue;
        dataRotation = 0;

        var samples = measurement.Samples;
        if (!samples.Any())
        {
            locationData = includeData ? new List<XyData>() : null;
            velocityData = includeData ? new List<XyData>() : null;
            return;
        }

        selectedSampleIndex = measurement.SelectedSampleIndex;

        var transectSetup = measurement.TransectSetup;
        var extrapolationSetup = MovingBoatCalculationsHelper.GetExtrapolationSetupFromExtrapolationConfiguration(transectSetup.ExtrapolationConfiguration);

        // The UTM origin comes from the first sample's spatial track; without it, or when useUtm
        // is false, the track starts at (0,0).
        var spatialResults = samples[0].RiverData?.RiverMoving!.PResult.SpatialTrack;
        var location = XyData.Zero;
        if (useUtm && spatialResults != null)
        {
            location = new XyData(spatialResults.UtmStartX, spatialResults.UtmStartY);
            latLonStart = new XyData(spatialResults.LongitudeStart, spatialResults.LatitudeStart);
        }

        var locationList = new List<XyData>();
        var velocityList = new List<XyData>();
        // The System reference yields no points, leaving both lists empty.
        if (trackReference != TrackReference.System)
        {
            for (int i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                // Samples are expected in ascending type order, so reaching a later type ends the
                // walk; with a null sampleType the lifted comparison is false and every sample is
                // visited.
                if (sample.SampleType > sampleType) break;

                var trackDistanceData = TrackDistanceData.GetTrackDistanceData(sample, trackReference, transectSetup.SystemConfiguration.CoordinateSystem, useCompositeTracks);
                if (convertToDisplayUnits) trackDistanceData = new XyData(Measurements.Distance.ConvertToDisplayUnit(trackDistanceData.X), Measurements.Distance.ConvertToDisplayUnit(trackDistanceData.Y));
                
                // Position accumulates over every visited sample, including earlier-type ones that
                // are not output, so a section starts where the preceding samples left the boat;
                // e.g. start (0,0) and track distances (1,2) then (3,1) give (-1,-2) then (-4,-3).
                var newLocation = location - trackDistanceData;

                if (sample.SampleType == sampleType || sampleType == null)
                {
                    // On the first matching sample the position before it becomes the start point
                    // and the selected index is shifted by i; e.g. first match at i = 5 with
                    // selected 8 gives 3.
                    if (locationList.Count == 0)
                    {
                        selectedSampleIndex -= i;
                        locationList.Add(location);
                    }

                    locationList.Add(newLocation);

                    var extrapolatedMeanVelocity = ExtrapolatedMeanVelocity.GetExtrapolatedMeanVelocity(sample, extrapolationSetup, trackReference, transectSetup.SystemConfiguration.CoordinateSystem);
                    if (convertToDisplayUnits) extrapolatedMeanVelocity = new XyData(Measurements.Distance.ConvertToDisplayUnit(extrapolatedMeanVelocity.X), Measurements.Distance.ConvertToDisplayUnit(extrapolatedMeanVelocity.Y));
                    velocityList.Add(extrapolatedMeanVelocity);
                }
                location = newLocation;
            }
        }

        // An index beyond the last arrow becomes -1; a negative index matches no arrow in the draw
        // loop.
        if (selectedSampleIndex >= velocityList.Count) selectedSampleIndex = -1;

        if (orientToSurveyDirection)
        {
            List<XyData> targetLocationList;
            // The direction always comes from the system reference's transect-section track,
            // whichever reference this call draws; the inner call passes orientToSurveyDirection =
            // false so it does not recurse again.
            if (trackReference != measurement.TransectSetup.SystemConfiguration.TrackReference || sampleType != MovingBoatSampleType.TransectSection)
            {
                GlobalExtractRangeAndData(measurement, measurement.TransectSetup.SystemConfiguration.TrackReference, useUtm, useCompositeTracks, MovingBoatSampleType.TransectSection, out _,
                    out targetLocationList!, out _, out _, out _, true, convertToDisplayUnits, false, out _);
            }
            else targetLocationList = locationList;

            double angle = 0;
            // Too few points, undefined endpoints or endpoints closer than 0.1 in the list's units
            // give no rotation.
            if (targetLocationList.Count < 2 || targetLocationList.First().IsUndefined || targetLocationList.Last().IsUndefined || targetLocationList.First().DistanceTo(targetLocationList.Last()) < 0.1)
            {
                angle = 0;
            }
            else
            {
                // The negative atan2 of the start-to-end vector turns that vector onto +X: from
                // (0,0) to (10,10) atan2 is π/4, the angle is -π/4, and (10,10) rotates to about
                // (14.14, 0).
                double mi = targetLocationList.Last().Y - targetLocationList.First().Y;
                double mx = targetLocationList.Last().X - targetLocationList.First().X;

                // Calculate the angle of rotation (in radians)
                angle = -Math.Atan2(mi, mx);
                // Starting at the right bank adds half a turn, so the survey then points along -X.
                if (measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.RightBank) angle += Math.PI;
            }
            

            if (angle != 0)
            {
                dataRotation = angle;
                
                // Apply the rotation to each point
                locationList = locationList.Select(p => new XyData(
                    p.X * Math.Cos(angle) - p.Y * Math.Sin(angle),
                    p.X * Math.Sin(angle) + p.Y * Math.Cos(angle)
                )).ToList();
                velocityList = velocityList.Select(p => new XyData(
                    p.X * Math.Cos(angle) - p.Y * Math.Sin(angle),
                    p.X * Math.Sin(angle) + p.Y * Math.Cos(angle)
                )).ToList();
            }
        }
        
        locationData = includeData ? locationList : null;
        velocityData = includeData ? velocityList : null;

        // The range grows from a cleared min/max pair over each segment start and each arrow tip,
        // using locationList[i + 1] since positions outnumber velocities by one. It is then
        // enlarged by GetResized(1.2) to leave a margin.
        var rangeMinimumX = XyData.UndefinedValue;
        rangeMinimumX.ClearRanges(out XyData rangeMinimum, out XyData rangeMaximum);
        for (int i = 0; i < velocityList.Count; i++)
        {
            rangeMinimumX = locationList[i];
            rangeMinimumX.UpdateRanges(ref rangeMinimum, ref rangeMaximum);

            rangeMinimumX = locationList[i + 1] + velocityList[i];
            rangeMinimumX.UpdateRanges(ref rangeMinimum, ref rangeMaximum);
        }

        range = new XyRange(rangeMinimum.X, rangeMinimum.Y, rangeMaximum.X, rangeMaximum.Y);
        range = range.GetResized(1.2);
    }

    /// <summary>
    /// Extraction runs on every call so the known range is refreshed; a range-only call returns
    /// before the rotation is stored or anything is drawn.
    /// </summary>
    public override void InternalDrawAndKnownRangeProcessing(IGraphicRenderer renderer, VerticalAxisConfiguration context, out XyRange lastKnownRange, bool doNotDrawJustUpdateLastKnownRange)
    {
        ExtractRangeAndData(out lastKnownRange, out List<XyData> locationData, out List<XyData> velocityData, out int selectedSampleIndex, out XyData latLonStart, true, out double dataRotation);
        if (doNotDrawJustUpdateLastKnownRange) return;
        _lastDrawnRotationRadians = dataRotation;

        renderer.DrawPolyline(_color, ChartTheme.LineWidth, context, locationData, false);

        var converter = new CoordinateConverter(renderer, context);
        // Each arrow starts at the point its sample moved the boat to; arrows with an undefined
        // screen end are skipped.
        for (int i = 0; i < velocityData.Count; i++)
        {
            var pointStart = locationData[i + 1];
            var pointEnd = pointStart + velocityData[i];
            var p1 = converter.Convert(pointStart);
            var p2 = converter.Convert(pointEnd);
            if (!p1.IsUndefined && !p2.IsUndefined)
            {
                renderer.DrawLine(_color, ChartTheme.LineWidth, p1.X, p1.Y, p2.X, p2.Y);
                // Only the selected sample's arrow gets a marker: a circle of half the font size
                // with a smaller one filled in the layer colour at the arrow base.
                if (i != selectedSampleIndex) continue;
                
                renderer.FillAndOutlineCircle(0xFFFFFFFF, _color, ChartTheme.LineWidth, false, p1.X, p1.Y, ChartTheme.FontSize / 2f);
                renderer.FillAndOutlineCircle(_color, 0xFF000000, ChartTheme.LineWidth, false, p1.X, p1.Y, ChartTheme.FontSize / 4f);
            }
        }
    }

    /// <summary>
    /// The layer contributes a single legend entry, labelled with its translated track reference.
    /// </summary>
    public override int GetLegendItemCount()
    {
        return 1;
    }

    public override LegendRenderingInfo GetLegendInfo(IGraphicRenderer renderer, int itemIndex)
    {
        return LegendUtilities.GetDefaultLegendInfo(this, itemIndex, _trackReference.Translate(), renderer);
    }

    public override void DrawLegend(IGraphicRenderer renderer, int itemIndex, int left, int top, int labelWidth, int dataWidth, int height)
    {
        LegendUtilities.DrawLineLegend(_trackReference.Translate(), _color, renderer, left, top, labelWidth, dataWidth, height);
    }
}
