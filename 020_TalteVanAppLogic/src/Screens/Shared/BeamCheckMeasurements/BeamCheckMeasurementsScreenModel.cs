/*
 * Shows a chart of beam-check recordings stored in the data session under "/BeamCheckData": each
 * recording's amplitude is plotted against range, with one line per beam. The constructor lists
 * the files and selects the first one. It then builds a chart with one layer per beam, reads the
 * first file into a cache and draws sample 1. When the path, sample or beam selection changes, the
 * chart is redrawn from the cache. The cache is reloaded only when a new non-null path is chosen.
 * Deleting a recording removes the file and its list entry and clears the selection.
 */
using CALDAREX.Collections;
using CALDAREX.Ydf;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.Units;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace TalteVan.AppLogic.Screens.Shared.BeamCheckMeasurements
{
    using DataSession = TalteVan.Framework.Data.SessionStorage.DataSession;
    public class BeamCheckMeasurementsScreenModel : ScreenModelBase
    {
        private readonly ObservableCollection<string> _beamCheckPaths;

        private string _selectedBeamCheckPath;

        /// <summary>
        /// -1 draws every beam; any other value draws only the beam at that zero-based layer index.
        /// </summary>
        private int _selectedBeam = -1;

        /// <summary>
        /// One-based index into the cached samples.
        /// </summary>
        private int _sampleNumber = 1;

        /// <summary>
        /// Upper bound for SampleNumber, taken from the sample count of the loaded file.
        /// </summary>
        private int _maxSamples = 1;

        private int _beamCount;

        /// <summary>
        /// Range of the first cell in metres, read from beam "0" of the file and used for every
        /// beam.
        /// </summary>
        private double _rangeOffsetM;

        /// <summary>
        /// Range step per cell in metres, also from beam "0", so cell ix lies at offset + scale *
        /// ix.
        /// </summary>
        private double _rangeScaleM;

        /// <summary>
        /// Samples from the first table of the loaded file; every redraw reads from here instead of
        /// the session.
        /// </summary>
        private ReadOnlyList<YdfSample> _samplesCached;

        public BeamCheckMeasurementsScreenModel(DataSession dataSession) : base(Lang.SharedEditing_BeamChecks)
        {
            DataSession = dataSession;
            _beamCheckPaths = new ObservableCollection<string>(DataSession.ListFiles("/BeamCheckData"));
            BeamCheckPaths = new ReadOnlyObservableCollection<string>(_beamCheckPaths);
            // With no recordings there is nothing to load, so construction fails instead of
            // leaving the selection null.
            if (!BeamCheckPaths.Any())
            {
                throw new IOException(Lang.Common_NoData);
            }
            _selectedBeamCheckPath = _beamCheckPaths.FirstOrDefault();

            var settings = SettingsManager.LoadSettings("BeamCheckMeasurementsScreenModel");
            // Fixed ranges the chart starts with and returns to whenever horizontal auto-scaling
            // is switched on.
            var defaultRanges = new XyzRange(0, MeasurementExtensions.ConvertToDisplayUnit(Measurements.Depth, 3), 0, 200, 0, 100);
            var chartConfiguration = new ChartConfiguration(
                new AxisConfiguration(Lang.Measurements_Amplitude, true, Visibility.Visible, Visibility.Visible, Measurements.Amplitude, false, 1),
                new AxisConfiguration(Lang.Common_Range, true, Visibility.Visible, Visibility.Visible, Measurements.Distance, true, double.NaN),
                false,
                true);
            Chart = new ChartModel(chartConfiguration, IntSize.Zero, defaultRanges.XRange, defaultRanges.YRange, defaultRanges.ZRange);

            var colors = Colors.DefaultMultiLineColors;
            for (var i = 0; i < NumberOfBeams; i++)
            {
                // Layers are added in beam order, so Chart.Layers[i] is beam i in
                // UpdateBeamCheckChart; colours repeat once the beams outnumber the palette.
                Chart.AddLayer(new SimpleLineLayer(Lang.Common_Beam + " " + (i + 1).ToString(NumberFormatInfo.CurrentInfo), VerticalAxisSide.Left)
                {
                    LineColor = colors[i % colors.Count]
                });
            }
            Chart.AddFrameElement(new Legend(Chart)
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            });

            // Saved legend settings override the defaults set just above, falling back to them
            // when nothing was stored.
            var legend = Chart.GetLegend();
            legend.HorizontalAlignment = settings.GetEnum("HorizontalAlignment", legend.HorizontalAlignment);
            legend.VerticalAlignment = settings.GetEnum("VerticalAlignment", legend.VerticalAlignment);
            legend.IsVisible = settings.GetBool("IsVisible", legend.IsVisible);

            Chart.SetAllAxesAutoScaled(false);
            // Auto-scaling is turned straight back off, so switching it on acts as a reset to the
            // default ranges.
            Chart.PropertyChanged += (sender, args) =>
            {
                if ("IsHorizontalAxisAutoScaled".Equals(args.PropertyName) && Chart.IsHorizontalAxisAutoScaled)
                {
                    Chart.SetAllAxesAutoScaled(false);
                    Chart.SetRanges(defaultRanges.XRange, defaultRanges.YRange, defaultRanges.ZRange);
                }
            };

            CacheSampleData();
            UpdateBeamCheckChart();
        }

        public int NumberOfBeams { get; } = 5;

        public DataSession DataSession { get; }

        public ReadOnlyObservableCollection<string> BeamCheckPaths { get; }

        public string SelectedBeamCheckPath
        {
            get
            {
                return _selectedBeamCheckPath;
            }
            set
            {
                if (SetProperty(ref _selectedBeamCheckPath, value))
                {
                    if (value != null)
                    {
                        // The cache is reloaded first, so that MaxSamples matches the new file
                        // before SampleNumber is checked against it.
                        CacheSampleData();
                        if (SampleNumber != 1)
                        {
                            // The SampleNumber setter redraws the chart itself, so returning here
                            // avoids drawing twice.
                            SampleNumber = 1;
                            return;
                        }
                        UpdateBeamCheckChart();
                    }
                }
            }
        }

        public int SelectedBeam
        {
            get
            {
                return _selectedBeam;
            }
            set
            {
                if (SetProperty(ref _selectedBeam, value))
                {
                    UpdateBeamCheckChart();
                }
            }
        }

        public int SampleNumber
        {
            get
            {
                return _sampleNumber;
            }
            set
            {
                // Values outside 1..MaxSamples are ignored without notice; with 10 samples,
                // setting 11 keeps the current value.
                if (value <= 0 || value > MaxSamples)
                {
                    return;
                }
                if (SetProperty(ref _sampleNumber, value))
                {
                    UpdateBeamCheckChart();
                }
            }
        }

        public int MaxSamples
        {
            get
            {
                return _maxSamples;
            }
            set
            {
                SetProperty(ref _maxSamples, value);
            }
        }

        public ChartModel Chart { get; }

        public void CacheSampleData()
        {
            // The header must be read before the data; session info and sensor properties come
            // from the header.
            using (var stream = DataSession.GetData(SelectedBeamCheckPath))
            {
                using (var streamWrapper = new C4StreamWrapper(stream))
                {
                    var reader = new CALDAREX.SessionModel.YdffDataReader(null, streamWrapper, null);
                    var session = reader.ReadHeader();
                    var sessionInfo = C4Helper.ParseAdcpRawSessionInfo(session);
                    reader.ReadData();

                    _beamCount = sessionInfo.GetPropertyBag("SensorConfiguration").GetPropertyBag("MiniPingSysInfo").GetInt("beamCount");
                    _rangeOffsetM = sessionInfo.GetPropertyBag("SensorConfiguration").GetPropertyBag("MiniPingInfo3").GetPropertyBag("beamInfo").GetPropertyBag("0").GetDouble("rangeOffsetM (m)");
                    _rangeScaleM = sessionInfo.GetPropertyBag("SensorConfiguration").GetPropertyBag("MiniPingInfo3").GetPropertyBag("beamInfo").GetPropertyBag("0").GetDouble("rangeScaleM (m)");
                    _samplesCached = session.Tables[0].Samples;
                    MaxSamples = _samplesCached.Count;
                }
            }
        }

        public void UpdateBeamCheckChart()
        {
            // The chart is one-based and the list is zero-based, so sample 1 is element 0.
            var sample = _samplesCached[SampleNumber - 1];
            // The selection is copied once so that every beam in this pass is filtered against the
            // same value.
            var selectedBeamCached = _selectedBeam;
            var data = Enumerable.Range(0, NumberOfBeams)
                .Select(beamIndex =>
                {
                    // Beams that are filtered out yield null, so their layers are given null data.
                    if (selectedBeamCached != -1 && beamIndex != selectedBeamCached)
                    {
                        return null;
                    }

                    // Each burst sample's first raw value is an amplitude; its position ix gives
                    // the range, for example offset 0.1 m and scale 0.05 m at ix 4 give 0.3 m,
                    // converted to the display depth unit.
                    return sample.Bursts[beamIndex].Samples
                        .Select(ydfSample => ydfSample.RawData[0])
                        .ToArray()
                        .Select((amplitude, ix) => new XyData(amplitude, MeasurementExtensions.ConvertToDisplayUnit(Measurements.Depth, _rangeOffsetM + _rangeScaleM * ix)))
                        .ToArray();
                })
                .ToArray();

            // The data is built on the calling thread, and only the layer updates are marshalled
            // to the dispatcher.
            PlatformUtilities.DispatcherInvoke(() =>
            {
                for (var i = 0; i < NumberOfBeams; i++)
                {
                    ((SimpleLineLayer)Chart.Layers[i]).SetData(data[i]);
                }
            });
        }

        public void DeleteBeamCheck(string beamCheckPath)
        {
            var index = _beamCheckPaths.IndexOf(beamCheckPath);
            // Paths that are not in the list are ignored, and no file is deleted.
            if (index < 0)
            {
                return;
            }

            DataSession.DeleteFile(beamCheckPath);
            _beamCheckPaths.RemoveAt(index);
            // A null selection skips reloading, so the chart keeps showing the last loaded data
            // until a new path is chosen.
            SelectedBeamCheckPath = null;
        }
    }
}
