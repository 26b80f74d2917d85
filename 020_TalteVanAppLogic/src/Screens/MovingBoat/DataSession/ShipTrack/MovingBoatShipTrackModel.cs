/*
 * Holds the ship-track chart for one sample type and rebuilds its chart model whenever a track
 * toggle or the orientation option changes. The constructor restores those options from a saved
 * property bag and builds the chart. On larger screens it adds a legend, and if a setting allows
 * it restores manual axis scales; SerializeConfiguration writes the same keys back. Each rebuild
 * creates a fresh chart with one track layer per enabled reference and carries over the previous
 * legend's state. It then disposes the old chart and counts legend content changes in
 * ChartModelLegendContentVersion.
 */
using System;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ShipTrack;

public sealed class MovingBoatShipTrackModel : ModelBase, IDisposable
{
    public MovingBoatAdcpMeasurementModel Measurement { get; }
    public ChartsDisplayData ChartsDisplayData { get; }

    public MovingBoatSampleType SampleType { get; }

    private readonly bool _collapseRightAxis;

    /// <summary>
    /// Options must be read before RecreateShipTrackModel, which builds the layers from them; a
    /// common exception while reading keeps whatever flags were already set.
    /// </summary>
    public MovingBoatShipTrackModel(ChartsDisplayData chartsDisplayData, MovingBoatSampleType sampleType, PropertyBag? savedConfiguration = null, bool collapseRightAxis = true)
    {
        ChartsDisplayData = chartsDisplayData;
        Measurement = ChartsDisplayData.DisplayData.Measurement;

        SampleType = sampleType;
        _collapseRightAxis = collapseRightAxis;

        if (savedConfiguration != null)
        {
            try
            {
                _bottomTrackEnabled = savedConfiguration.GetBool("BottomTrackEnabled", false);
                _ggaEnabled = savedConfiguration.GetBool("GgaEnabled", false);
                _vtgEnabled = savedConfiguration.GetBool("VtgEnabled", false);
                _orientToSurveyDirection = savedConfiguration.GetBool("OrientToSurveyDirection", false);
            }
            catch (Exception oops)
            {
                if (!PlatformUtilities.IsCommonException(oops)) throw;
            }
        }

        RecreateShipTrackModel();
        
        // The first rebuild has no previous chart to copy a legend from, so it is added here: a
        // default one without a saved bag, otherwise only if it was saved as visible.
        if (!PlatformUtilities.IsSmallScreen)
        {
            if (savedConfiguration == null) ChartModel.AddFrameElement(new Legend(ChartModel));
            else if (savedConfiguration.GetBool("IsLegendVisible", true))
            {
                ChartModel.AddFrameElement(new Legend(ChartModel)
                {
                    HorizontalAlignment = savedConfiguration.GetEnum("LegendHorizontalAlignment", HorizontalAlignment.Left),
                    VerticalAlignment = savedConfiguration.GetEnum("LegendVerticalAlignment", VerticalAlignment.Top)
                });
            }
        }
        
        try
        {
            // A saved range is applied only to an axis saved as not auto-scaled; a missing range
            // falls back to the chart's current one.
            if (savedConfiguration != null && AppLogicSettings.PreserveManualChartScalesWhenSwitchingBetweenTransects)
            {
                ChartModel.IsHorizontalAxisAutoScaled = savedConfiguration.GetBool("IsHorizontalAxisAutoScaled", true);
                if (!ChartModel.IsHorizontalAxisAutoScaled)
                {
                    ChartModel.HorizontalRange = savedConfiguration.GetSerializable<Range>("HorizontalRange", Range.Deserialize, ChartModel.HorizontalRange);
                }

                ChartModel.IsLeftAxisAutoScaled = savedConfiguration.GetBool("IsLeftAxisAutoScaled", true);
                if (!ChartModel.IsLeftAxisAutoScaled)
                {
                    ChartModel.LeftAxisRange = savedConfiguration.GetSerializable<Range>("LeftAxisRange", Range.Deserialize, ChartModel.LeftAxisRange);
                }

                // The right axis is switched off auto-scaling whenever saved scales are applied.
                ChartModel.IsRightAxisAutoScaled = false;
            }
        }
        catch (Exception oops)
        {
            if (!PlatformUtilities.IsCommonException(oops)) throw;
        }
    }

    /// <summary>
    /// Assigned by the constructor's first rebuild; null until then, which the rebuild's
    /// null-conditional calls allow for.
    /// </summary>
    private ChartModel _chartModel = null!;
    public ChartModel ChartModel
    {
        get => _chartModel;
        private set => SetProperty(ref _chartModel, value);
    }

    private bool _bottomTrackEnabled;
    public bool BottomTrackEnabled
    {
        get => _bottomTrackEnabled;
        set
        {
            // SetProperty reports no change for an equal value, so the chart is rebuilt only on an
            // actual toggle.
            if (!SetProperty(ref _bottomTrackEnabled, value)) return;
            RecreateShipTrackModel();
        }
    }

    private bool _ggaEnabled;

    public bool GgaEnabled
    {
        get => _ggaEnabled;
        set
        {
            if (!SetProperty(ref _ggaEnabled, value)) return;
            RecreateShipTrackModel();
        }
    }

    private bool _vtgEnabled;

    public bool VtgEnabled
    {
        get => _vtgEnabled;
        set
        {
            if (!SetProperty(ref _vtgEnabled, value)) return;
            RecreateShipTrackModel();
        }
    }

    private bool _orientToSurveyDirection;
    public bool OrientToSurveyDirection
    {
        get => _orientToSurveyDirection;
        set
        {
            if (!SetProperty(ref _orientToSurveyDirection, value)) return;
            RecreateShipTrackModel();
        }
    }

    /// <summary>
    /// Bumped whenever the current chart reports a frame-element content change or a change with no
    /// property name, giving listeners one property to watch across rebuilds.
    /// </summary>
    private int _chartModelLegendContentVersion;
    public int ChartModelLegendContentVersion
    {
        get => _chartModelLegendContentVersion;
        private set => SetProperty(ref _chartModelLegendContentVersion, value);
    }

    private void RecreateShipTrackModel()
    {
        // Axis titles are left empty when oriented, since the layers then plot rotated coordinates
        // rather than plain X and Y.
        bool locationShiftViewEnabled = !_orientToSurveyDirection;
        
        var horizontalAxisConfiguration = new AxisConfiguration(locationShiftViewEnabled ? Lang.Common_X : "", true, Visibility.Visible, Visibility.Visible, Measurements.Distance, false);
        var verticalAxisConfiguration = new AxisConfiguration(locationShiftViewEnabled ? Lang.Common_Y : "", true, Visibility.Visible, Visibility.Visible, Measurements.Distance, false);
        // With collapseRightAxis the chart gets no right axis at all; otherwise it gets a hidden
        // one without a unit.
        var rightAxisConfiguration = _collapseRightAxis ? (AxisConfiguration?)null : new AxisConfiguration(null, false, Visibility.Collapsed, Visibility.Collapsed, null, false);
        var chartConfiguration = new ChartConfiguration(horizontalAxisConfiguration, verticalAxisConfiguration, rightAxisConfiguration, false, true, false);
        var chartModel = new ChartModel(chartConfiguration, IntSize.Zero, new Range(0, 100), new Range(0, 100), new Range(0, 100));
        
        // No track layers are added in beam coordinates. Bottom track is shown when toggled on or
        // when it is the system's reference; GGA and VTG also require ENU coordinates.
        if (Measurement.TransectSetup.SystemConfiguration.CoordinateSystem != CoordinateSystem.Beam)
        {
            if (_bottomTrackEnabled || Measurement.TransectSetup.SystemConfiguration.TrackReference == TrackReference.BottomTrack)
            {
                chartModel.AddLayer(new MovingBoatShipTrackLayer(chartModel, ChartsDisplayData.DisplayData,
                    SampleType, TrackReference.BottomTrack, false, 0xFF0000FF, _orientToSurveyDirection));
            }

            if (Measurement.TransectSetup.SystemConfiguration.CoordinateSystem == CoordinateSystem.Enu)
            {
                if (_ggaEnabled || Measurement.TransectSetup.SystemConfiguration.TrackReference == TrackReference.Gga)
                {
                    chartModel.AddLayer(new MovingBoatShipTrackLayer(chartModel, ChartsDisplayData.DisplayData,
                        SampleType, TrackReference.Gga, false, 0xFF800080, _orientToSurveyDirection));
                }

                if (_vtgEnabled || Measurement.TransectSetup.SystemConfiguration.TrackReference == TrackReference.Vtg)
                {
                    chartModel.AddLayer(new MovingBoatShipTrackLayer(chartModel, ChartsDisplayData.DisplayData,
                        SampleType, TrackReference.Vtg, false, 0xFFFFA500, _orientToSurveyDirection));
                }
            }
        }

        chartModel.AddFrameElement(new NorthArrow(chartModel));
        // Legend visibility and alignment are copied from the previous chart so user changes
        // survive a rebuild.
        var existingLegend = ChartModel?.GetLegend();
        if (existingLegend != null)
        {
            chartModel.AddFrameElement(new Legend(chartModel)
            {
                IsVisible = existingLegend.IsVisible,
                HorizontalAlignment = existingLegend.HorizontalAlignment,
                VerticalAlignment = existingLegend.VerticalAlignment
            });
        }

        chartModel.PropertyChanged += (sender, e) =>
        {
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(ChartModel.FrameElementsContentVersion)))
            {
                ChartModelLegendContentVersion++;
            }
        };

        // The old chart is disposed only after its legend state has been read, then replaced,
        // which raises the ChartModel change.
        ChartModel?.Dispose();
        ChartModel = chartModel;
    }
    
    /// <summary>
    /// Writes the keys the constructor reads; ranges are always stored, but on load they are
    /// applied only to axes saved as not auto-scaled.
    /// </summary>
    public PropertyBag SerializeConfiguration()
    {
        var bag = new PropertyBag();
        bag.SetBool("BottomTrackEnabled", _bottomTrackEnabled);
        bag.SetBool("GgaEnabled", _ggaEnabled);
        bag.SetBool("VtgEnabled", _vtgEnabled);
        bag.SetBool("OrientToSurveyDirection", _orientToSurveyDirection);
        
        bag.SetBool("IsHorizontalAxisAutoScaled", ChartModel.IsHorizontalAxisAutoScaled);
        bag.SetSerializable("HorizontalRange", ChartModel.HorizontalRange);
        
        bag.SetBool("IsLeftAxisAutoScaled", ChartModel.IsLeftAxisAutoScaled);
        bag.SetSerializable("LeftAxisRange", ChartModel.LeftAxisRange);

        // Legend keys are written only if a legend exists; on load a missing IsLegendVisible
        // defaults to true.
        var legend = ChartModel.GetLegend();
        if (legend != null)
        {
            bag.SetBool("IsLegendVisible", legend.IsVisible);
            bag.SetEnum("LegendHorizontalAlignment", legend.HorizontalAlignment);
            bag.SetEnum("LegendVerticalAlignment", legend.VerticalAlignment); 
        }
        return bag;
    }

    /// <summary>
    /// Calls after the first do nothing.
    /// </summary>
    public void Dispose()
    {
        if (_isDisposed) return;
        _isDisposed = true;
        
        ChartModel.Dispose();
    }

    private bool _isDisposed;
}
