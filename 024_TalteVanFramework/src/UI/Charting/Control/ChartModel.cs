using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

// ReSharper disable UnconditionalPropertyChange

namespace TalteVan.Framework.UI.Charting.Control
{
    /// <summary>
    /// View model for a chart.
    /// </summary>
    public class ChartModel : ModelBase, IDisposable
    {
        #region Instance Data

        private readonly ObservableCollection<LayerBase> _layers = new ObservableCollection<LayerBase>();
        private readonly ObservableCollection<FrameElements.FrameElementBase> _frameElements = new ObservableCollection<FrameElements.FrameElementBase>();

        private ChartConfiguration _configuration;
        private IntSize _size;

        private Range _horizontalRange;
        private Range _leftAxisRange;
        private Range _rightAxisRange;
        private bool _isHorizontalAxisAutoScaled = true;
        private bool _isLeftAxisAutoScaled = true;
        private bool _isRightAxisAutoScaled = true;

        private FrameConfiguration _frameConfiguration;
        private VerticalAxisConfiguration _leftAxisConfiguration;
        private VerticalAxisConfiguration _rightAxisConfiguration;

        private long _frameElementsContentVersion;
        private Range _colorMapManualRange;
        private bool _allowMouseInput = true;
        private bool _isDisposed;

        #endregion Instance Data

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartModel(ChartConfiguration configuration, IntSize pixelSize, Range horizontalRange, Range leftAxisRange, Range rightAxisRange)
        {
            _configuration = configuration;
            _size = pixelSize;
            _horizontalRange = horizontalRange;
            _leftAxisRange = leftAxisRange;
            _rightAxisRange = rightAxisRange;

            Layers = new ReadOnlyObservableCollection<LayerBase>(_layers);
            FrameElements = new ReadOnlyObservableCollection<FrameElements.FrameElementBase>(_frameElements);
            _frameConfiguration = new FrameConfiguration(_configuration, new ChartLayout(_configuration, pixelSize), horizontalRange, leftAxisRange, rightAxisRange);
            _leftAxisConfiguration = new VerticalAxisConfiguration(VerticalAxisSide.Left, GetVisibleLayersForSide(VerticalAxisSide.Left), _frameConfiguration);
            _rightAxisConfiguration = new VerticalAxisConfiguration(VerticalAxisSide.Right, GetVisibleLayersForSide(VerticalAxisSide.Right), _frameConfiguration);
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets the layers managed by this instance.
        /// </summary>
        public ReadOnlyObservableCollection<LayerBase> Layers { get; }

        /// <summary>
        /// Gets the outside frame elements sets.
        /// </summary>
        public ReadOnlyObservableCollection<FrameElements.FrameElementBase> FrameElements { get; }

        /// <summary>
        /// Gets or sets the content version for the list of frame elements.
        /// The version is incremented each time a change is made to the list or to a frame element.
        /// Used to determine if a chart image is up to date.
        /// </summary>
        public long FrameElementsContentVersion
        {
            get => _frameElementsContentVersion;
            set => SetProperty(ref _frameElementsContentVersion, value);
        }

        /// <summary>
        /// Gets or sets main configuration for this instance.
        /// </summary>
        public ChartConfiguration Configuration
        {
            get => _configuration;
            set
            {
                // SetProperty returns false when the value is unchanged; stopping here avoids
                // rebuilding the frame and axis configurations and raising change notifications
                // for a no-op assignment.
                if (!SetProperty(ref _configuration, value))
                    return;

                // The layout is rebuilt from the new configuration and current size, then both
                // axis configurations are cloned onto the new frame so they never point at a stale
                // frame.
                FrameConfiguration = new FrameConfiguration(_configuration, new ChartLayout(_configuration, _size),
                    _horizontalRange, _leftAxisRange, _rightAxisRange);

                LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
                RightAxisConfiguration = RightAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
            }
        }

        /// <summary>
        /// Gets or sets the overall chart size in pixels.
        /// </summary>
        public IntSize Size
        {
            get => _size;
            set
            {
                // Only a real size change rebuilds the layout; the axis configurations are then
                // re-cloned so they share the new frame configuration.
                if (!SetProperty(ref _size, value))
                    return;

                FrameConfiguration = new FrameConfiguration(_configuration, new ChartLayout(_configuration, _size),
                    _horizontalRange, _leftAxisRange, _rightAxisRange);

                LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
                RightAxisConfiguration = RightAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);

                // With a locked ratio the ranges depend on the pixel aspect of the data area, so a
                // resize must recompute them; an unlocked chart keeps its ranges on resize.
                if(Configuration.LockHorizontalVerticalRatio)
                    // ReSharper disable once ExplicitCallerInfoArgument
                    ProcessAutoScaling(null);
            }
        }

        /// <summary>
        /// Gets or sets the range of values to display on the horizontal axis.
        /// </summary>
        public Range HorizontalRange
        {
            get => _horizontalRange;
            set
            {
                // Undefined or zero-span horizontal ranges are silently ignored, so the previous
                // range stays in effect; unlike LeftAxisRange, no padding is applied here.
                if (value.IsUndefined || value.Span == 0)
                    return;

                if (!SetProperty(ref _horizontalRange, value))
                    return;

                // Axis range changes reuse the existing layout, since only the value mapping
                // changes, not the pixel geometry.
                FrameConfiguration = new FrameConfiguration(_configuration, _frameConfiguration.Layout,
                    _horizontalRange, _leftAxisRange, _rightAxisRange);

                LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
                RightAxisConfiguration = RightAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
            }
        }

        /// <summary>
        /// Gets or sets the range of values to display on the left vertical axis.
        /// </summary>
        public Range LeftAxisRange
        {
            get => _leftAxisRange;
            set
            {
                if (value.IsUndefined)
                    return;

                // A flat left range is widened by 0.5 on each side, e.g. 5..5 becomes 4.5..5.5, so
                // the axis still has a nonzero span.
                if (value.Span == 0)
                    value = new Range(value.Min - 0.5, value.Max + 0.5);

                if (!SetProperty(ref _leftAxisRange, value))
                    return;

                FrameConfiguration = new FrameConfiguration(_configuration, _frameConfiguration.Layout,
                    _horizontalRange, _leftAxisRange, _rightAxisRange);

                LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
                RightAxisConfiguration = RightAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
            }
        }

        /// <summary>
        /// Gets or sets the range of values to display on the right vertical axis.
        /// </summary>
        public Range RightAxisRange
        {
            get => _rightAxisRange;
            set
            {
                // Undefined or zero-span right ranges are ignored and leave the previous range in
                // place.
                if (value.IsUndefined || value.Span == 0)
                    return;

                if (!SetProperty(ref _rightAxisRange, value))
                    return;

                FrameConfiguration = new FrameConfiguration(_configuration, _frameConfiguration.Layout,
                    _horizontalRange, _leftAxisRange, _rightAxisRange);

                LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
                RightAxisConfiguration = RightAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
            }
        }

        /// <summary>
        /// Gets the frame configuration info. This property is updated whenever the size, layout options, or axis ranges change.
        /// </summary>
        public FrameConfiguration FrameConfiguration
        {
            get => _frameConfiguration;
            private set => SetProperty(ref _frameConfiguration, value);
        }

        /// <summary>
        /// Gets the configuration information for the left vertical axis. 
        /// </summary>
        public VerticalAxisConfiguration LeftAxisConfiguration
        {
            get => _leftAxisConfiguration;
            private set => SetProperty(ref _leftAxisConfiguration, value);
        }

        /// <summary>
        /// Gets the configuration information for the right vertical axis. 
        /// </summary>
        public VerticalAxisConfiguration RightAxisConfiguration
        {
            get => _rightAxisConfiguration;
            private set => SetProperty(ref _rightAxisConfiguration, value);
        }


        /// <summary>
        /// Gets or sets whether the horizontal axis is automatically scaled when the size is updated or new layers are added or removed.
        /// </summary>
        public bool IsHorizontalAxisAutoScaled
        {
            get => _isHorizontalAxisAutoScaled;
            set
            {
                if (!SetProperty(ref _isHorizontalAxisAutoScaled, value))
                    return;

                // ReSharper disable once ExplicitCallerInfoArgument
                ProcessAutoScaling(null);
            }
        }

        /// <summary>
        /// Gets or sets whether the left vertical axis is automatically scaled when the size is updated or new layers are added or removed.
        /// </summary>
        public bool IsLeftAxisAutoScaled
        {
            get => _isLeftAxisAutoScaled;
            set
            {
                if (!SetProperty(ref _isLeftAxisAutoScaled, value))
                    return;

                // ReSharper disable once ExplicitCallerInfoArgument
                ProcessAutoScaling(null);
            }
        }

        /// <summary>
        /// Gets or sets whether the right vertical axis is automatically scaled when the size is updated or new layers are added or removed.
        /// </summary>
        public bool IsRightAxisAutoScaled
        {
            get => _isRightAxisAutoScaled;
            set
            {
                if (!SetProperty(ref _isRightAxisAutoScaled, value))
                    return;

                // ReSharper disable once ExplicitCallerInfoArgument
                ProcessAutoScaling(null);
            }
        }

        /// <summary>
        /// Sets all horizontal and vertical axes to auto-scale or fixed status.
        /// The AxisRange values will not be changed.
        /// </summary>
        public void SetAllAxesAutoScaled(bool areAutoScaled)
        {
            // The backing fields are set directly so the three flags change together and
            // auto-scaling runs once; the change notifications are raised afterwards.
            _isHorizontalAxisAutoScaled = areAutoScaled;
            _isLeftAxisAutoScaled = areAutoScaled;
            _isRightAxisAutoScaled = areAutoScaled;

            // ReSharper disable once ExplicitCallerInfoArgument
            ProcessAutoScaling(null);

            NotifyPropertyChanged(nameof(IsHorizontalAxisAutoScaled));
            NotifyPropertyChanged(nameof(IsLeftAxisAutoScaled));
            NotifyPropertyChanged(nameof(IsRightAxisAutoScaled));
        }

        /// <summary>
        /// The value range to use for the color-map chart types, if it should be set manually.
        /// </summary>
        public Range ColorMapManualRange
        {
            get => _colorMapManualRange;
            set
            {
                if (!SetProperty(ref _colorMapManualRange, value))
                    return;

                // Refresh all color mappings
                foreach (var layer in Layers.Where(l => l is IColorMapLayer))
                    layer.ForceNotifyAllChanged();
            }
        }

        /// <summary>
        /// Set this flag to false to disable mouse input. Layers that add interaction need to listen for this flag. Default: true.
        /// </summary>
        public bool AllowMouseInput
        {
            get => _allowMouseInput;
            set => SetProperty(ref _allowMouseInput, value);
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Sets the axis ranges.
        /// </summary>
        public void SetRanges(Range horizontalRange, Range leftAxisRange, Range rightAxisRange)
        {
            // Each range is normalised before use: undefined becomes 0..100 and a flat range is
            // widened by 1 on each side, e.g. 3..3 becomes 2..4.
            if (horizontalRange.IsUndefined)
                horizontalRange = new Range(0, 100);
            else if (horizontalRange.Span == 0)
                horizontalRange = new Range(horizontalRange.Min - 1, horizontalRange.Max + 1);

            if (leftAxisRange.IsUndefined)
                leftAxisRange = new Range(0, 100);
            else if (leftAxisRange.Span == 0)
                leftAxisRange = new Range(leftAxisRange.Min - 1, leftAxisRange.Max + 1);

            if (rightAxisRange.IsUndefined)
                rightAxisRange = new Range(0, 100);
            else if (rightAxisRange.Span == 0)
                rightAxisRange = new Range(rightAxisRange.Min - 1, rightAxisRange.Max + 1);

            // Fields are assigned directly so all three ranges and the derived configurations are
            // updated together before any notification fires, avoiding three separate rebuilds and
            // handlers seeing a half-updated state.
            _horizontalRange = horizontalRange;
            _leftAxisRange = leftAxisRange;
            _rightAxisRange = rightAxisRange;

            // The frame configuration must be rebuilt before the axis configurations are cloned,
            // because the clones read the FrameConfiguration property, which returns this new
            // field.
            _frameConfiguration = new FrameConfiguration(_configuration, _frameConfiguration.Layout, _horizontalRange, _leftAxisRange, _rightAxisRange);
            _leftAxisConfiguration = LeftAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);
            _rightAxisConfiguration = RightAxisConfiguration.CloneWithNewFrameConfiguration(FrameConfiguration);

            NotifyPropertyChanged(nameof(HorizontalRange));
            NotifyPropertyChanged(nameof(LeftAxisRange));
            NotifyPropertyChanged(nameof(RightAxisRange));

            NotifyPropertyChanged(nameof(FrameConfiguration));
            NotifyPropertyChanged(nameof(LeftAxisConfiguration));
            NotifyPropertyChanged(nameof(RightAxisConfiguration));
        }

        #endregion Public Methods

        #region Auto-Scaling

        //==========================================================================================
        // Auto-Scaling
        //==========================================================================================

        // If _configuration.LockHorizontalVerticalRatio is false and verticalAxis is null, then processing both axes of each side
        public void ProcessAutoScaling(VerticalAxisSide? verticalAxis = null)
        {
            // Nothing to do when no axis is auto-scaled, so manual ranges are never overwritten.
            if (!_isHorizontalAxisAutoScaled && !_isLeftAxisAutoScaled && !_isRightAxisAutoScaled)
                return;

            // In locked-ratio mode only the left-axis layers are collected, and the right axis is
            // reset to 0..100.
            if (_configuration.LockHorizontalVerticalRatio)
            {
                // Locking the ratio, so collect ranges of both sides

                var dataRange = XyRange.Undefined;

                // It is cheaper to get the data range from our vertical configurations
                foreach (var layer in LeftAxisConfiguration.Layers)
                {
                    var layerDataRange = layer.GetLastKnownDataRange();
                    if (layerDataRange.IsUndefined)
                        continue;

                    // The union of the layers' data ranges is built; layers with no known data
                    // range are skipped, and the first defined one seeds the union.
                    dataRange = dataRange == XyRange.Undefined
                                    ? layerDataRange
                                    : new XyRange(Math.Min(dataRange.MinX, layerDataRange.MinX), Math.Min(dataRange.MinY, layerDataRange.MinY),
                                                  Math.Max(dataRange.MaxX, layerDataRange.MaxX), Math.Max(dataRange.MaxY, layerDataRange.MaxY));
                }

                if (dataRange.IsUndefined)
                    return;

                // A flat data range is widened by 1 on each side, as SetRanges does, so the spans
                // used below are nonzero.
                if (dataRange.HorizontalRange.Span == 0)
                    dataRange = new XyRange(dataRange.MinX - 1, dataRange.MinY, dataRange.MaxX + 1, dataRange.MaxY);
                if (dataRange.VerticalRange.Span == 0)
                    dataRange = new XyRange(dataRange.MinX, dataRange.MinY - 1, dataRange.MaxX, dataRange.MaxY + 1);

                // This is height divided by width in pixels, e.g. a 400x200 data
                // area gives 0.5 data units of height per unit of width.
                var targetHeightToWidthRatio = (double) _frameConfiguration.Layout.DataHeight / _frameConfiguration.Layout.DataWidth;
                // If the data's height-to-width ratio exceeds the pixel ratio the horizontal range
                // is widened; otherwise the vertical one is, so data units stay equal in both
                // directions.
                if (dataRange.VerticalRange.Span / dataRange.HorizontalRange.Span > targetHeightToWidthRatio)
                {
                    // Too tall, expanding horizontally
                    var newHorizontalSpan = dataRange.VerticalRange.Span / targetHeightToWidthRatio;
                    // Resize factor is new span over old span, e.g. a vertical span of 10 with
                    // ratio 0.5 needs a horizontal span of 20, so a span-8 horizontal range is
                    // scaled by 2.5.
                    SetRanges(dataRange.HorizontalRange.GetResized(newHorizontalSpan / dataRange.HorizontalRange.Span), dataRange.VerticalRange, new Range(0, 100));
                }
                else
                {
                    // Too wide, expanding vertically
                    var newVerticalSpan = dataRange.HorizontalRange.Span * targetHeightToWidthRatio;
                    SetRanges(dataRange.HorizontalRange, dataRange.VerticalRange.GetResized(newVerticalSpan / dataRange.VerticalRange.Span), new Range(0, 100));
                }
            }
            else
            {
                // Handle axes independently
                foreach (var side in verticalAxis == null ? new[] { VerticalAxisSide.Left, VerticalAxisSide.Right } : new[] { verticalAxis.Value })
                {
                    // It is cheaper to get the data range from our vertical configurations
                    var dataRange = XyRange.Undefined;

                    foreach (var layer in (side == VerticalAxisSide.Left ? LeftAxisConfiguration : RightAxisConfiguration).Layers)
                    {
                        var layerDataRange = layer.GetLastKnownDataRange();
                        if (layerDataRange.IsUndefined)
                            continue;

                        dataRange = dataRange == XyRange.Undefined
                                        ? layerDataRange
                                        : new XyRange(Math.Min(dataRange.MinX, layerDataRange.MinX), Math.Min(dataRange.MinY, layerDataRange.MinY),
                                                      Math.Max(dataRange.MaxX, layerDataRange.MaxX), Math.Max(dataRange.MaxY, layerDataRange.MaxY));
                    }

                    if (dataRange.IsUndefined)
                        continue;

                    // The data range is enlarged by 1% so the outermost points do not sit exactly
                    // on the frame edge.
                    dataRange = dataRange.GetResized(1.01);

                    // When both sides are processed, the right side's data range overwrites the
                    // horizontal range set by the left side.
                    if (_isHorizontalAxisAutoScaled)
                    {
                        // New horizontal range
                        if (dataRange.MinX != _horizontalRange.Min || dataRange.MaxX != _horizontalRange.Max)
                            HorizontalRange = dataRange.HorizontalRange;
                    }

                    var oldRange = side == VerticalAxisSide.Left ? _leftAxisRange : _rightAxisRange;
                    if (dataRange.MinY != oldRange.Min || dataRange.MaxY != oldRange.Max)
                    {
                        // New vertical range
                        if (side == VerticalAxisSide.Left)
                        {
                            if (_isLeftAxisAutoScaled)
                                LeftAxisRange = dataRange.VerticalRange;
                        }
                        else
                        {
                            if (_isRightAxisAutoScaled)
                                RightAxisRange = dataRange.VerticalRange;
                        }
                    }
                }
            }
        }

        #endregion Auto-Scaling

        #region Layers Support

        //==========================================================================================
        // Layers Support
        //==========================================================================================

        /// <summary>
        /// Adds a new layer to the <see cref="Layers"/> collection. Throws exception if the layer is not valid.
        /// </summary>
        public void AddLayer(LayerBase layer)
        {
            if (_layers.Contains(layer))
                throw new ArgumentException("Layer already added");

            // Inserting after the layers that power the other axes
            _layers.Insert(_layers.Count(l => l.VerticalAxis <= layer.VerticalAxis), layer);
            layer.PropertyChanged += LayerOnPropertyChanged;
            // Only the side of the added layer is refreshed, from its currently visible layers.
            UpdateVerticalSideContextWithNewLayers(layer.VerticalAxis);
        }

        /// <summary>
        /// Removes a layer from the <see cref="Layers"/> collection.  The layer is not disposed. Throws exception if the layer is not valid.
        /// </summary>
        public void RemoveLayer(LayerBase layer)
        {
            if (!_layers.Contains(layer))
                throw new ArgumentException("Layer does not exist");

            _layers.Remove(layer);
            layer.PropertyChanged -= LayerOnPropertyChanged;
            // The layer's axis is read after removal, so a layer must not change its VerticalAxis
            // while attached or the wrong side would be refreshed.
            UpdateVerticalSideContextWithNewLayers(layer.VerticalAxis);
        }

        /// <summary>
        /// The query is lazy, so callers see the layer list and visibility as of when they
        /// enumerate it.
        /// </summary>
        private IEnumerable<LayerBase> GetVisibleLayersForSide(VerticalAxisSide side)
        {
            return _layers.Where(l => l.IsVisible && l.VerticalAxis == side);
        }

        private void UpdateVerticalSideContextWithNewLayers(VerticalAxisSide side)
        {
            var visibleLayers = GetVisibleLayersForSide(side);

            if (side == VerticalAxisSide.Left)
                LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewLayers(visibleLayers);
            else
                RightAxisConfiguration = RightAxisConfiguration.CloneWithNewLayers(visibleLayers);
        }

        private void LayerOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var layer = (LayerBase)sender;

            // A null property name means all properties changed, so visibility and content
            // handling both run.
            if (e.PropertyName.IsNullOrValue(nameof(LayerBase.IsVisible)))
                UpdateVerticalSideContextWithNewLayers(layer.VerticalAxis);

            if (e.PropertyName.IsNullOrValue(nameof(LayerBase.ContentVersion)))
            {
                if (layer.VerticalAxis == VerticalAxisSide.Left)
                    LeftAxisConfiguration = LeftAxisConfiguration.CloneWithNewContentVersion();
                else
                    RightAxisConfiguration = RightAxisConfiguration.CloneWithNewContentVersion();

                // Text sizes, for example, may have changed, which may affect the auto-scaling
                ProcessAutoScaling(layer.VerticalAxis);
            }
        }

        #endregion Layers Support

        #region Frame Elements

        /// <summary>
        /// Adds a new frame element to the <see cref="FrameElements"/> collection. Throws exception if the frame element is not valid.
        /// </summary>
        public void AddFrameElement(FrameElements.FrameElementBase frameElement)
        {
            if (_frameElements.Contains(frameElement))
                throw new ArgumentException("FrameElement already added");

            _frameElements.Add(frameElement);
            frameElement.PropertyChanged += FrameElementOnPropertyChanged;
            // Every add, remove or element property change bumps the version so cached chart
            // images are known to be stale.
            FrameElementsContentVersion++;
        }

        /// <summary>
        /// Removes a frame element from the <see cref="FrameElements"/> collection.  The frame element is not disposed. Throws exception
        /// if the frame element is not valid or present (if null, no action).
        /// </summary>
        public void RemoveFrameElement(FrameElements.FrameElementBase frameElement)
        {
            // Null is accepted as a no-op, unlike AddFrameElement.
            if (frameElement == null)
                return;

            if (!_frameElements.Contains(frameElement))
                throw new ArgumentException("FrameElement does not exist");

            _frameElements.Remove(frameElement);
            frameElement.PropertyChanged -= FrameElementOnPropertyChanged;
            FrameElementsContentVersion++;
        }

        /// <summary>
        /// Gets the legend frame element, if one is being used.
        /// </summary>
        public FrameElements.Legend GetLegend() => FrameElements.OfType<FrameElements.Legend>().FirstOrDefault();

        private void FrameElementOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            FrameElementsContentVersion++;
        }

        #endregion Frame Elements

        #region IDisposable

        /// <summary>
        /// Returns true if this instance has been disposed. 
        /// </summary>
        public bool CheckIsDisposed() => _isDisposed;

        /// <summary>
        /// Cleans up instance resources.
        /// </summary>
        public void Dispose()
        {
            // Repeated Dispose calls are ignored; layers and frame elements are disposed only if
            // they implement IDisposable, and event handlers are not detached.
            if (_isDisposed)
                return;

            _isDisposed = true;

            foreach (var layer in Layers)
                (layer as IDisposable)?.Dispose();

            foreach (var frameElement in FrameElements)
                (frameElement as IDisposable)?.Dispose();
        }

        #endregion IDisposable
    }
}
