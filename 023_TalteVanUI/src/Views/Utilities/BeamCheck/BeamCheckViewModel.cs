/*
 * Runs a background thread that keeps the probe in diagnostics mode, takes the newest queued
 * diagnostics record, and turns each beam's profile into a chart series, either raw or as a
 * running average on a fixed grid. The result is handed to AppContext.SafeInvoke, which sets Data
 * and updates the averaging count and the recording list. The worker reads the averaging flag, the
 * sample count and the previous chart once per pass, and these are the fields the UI side changes.
 * StopRecordingAndSaveRecordedData analyses and serializes what was recorded. Dispose only raises
 * the flag that ends the loop, and the loop's finally block then puts the probe back into
 * data-collection mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Units;

namespace TalteVan.UI.Views.Utilities.BeamCheck
{
    public class BeamCheckViewModel : ModelBase, IDisposable
    {
        public BeamCheckViewModel()
        {
            RecordedData = new List<DiagnosticsSample>();
            
            // In test mode the thread returns before the try block, so the probe mode is never
            // changed.
            new Thread(() =>
            {
                if (UITesting.IsInTestMode)
                {
                    return;
                }

                try
                {
                    // These axis bounds live outside the loop and are never reset, so across
                    // passes the chart bounds can only widen.
                    var minimumRangeCached = float.MaxValue;
                    var maximumRangeCached = float.MinValue;
                    var minimumValueCached = float.MaxValue;
                    var maximumValueCached = float.MinValue;
                    // Maps each published chart to the beam index behind each of its series, so
                    // the next pass can find the earlier averaged series for the same beam. An
                    // entry disappears together with its chart object.
                    var publishedBeamIndices = new ConditionalWeakTable<ChartDisplayData, List<int>>();
                    
                    while (!_isDisposed)
                    {
                        // The settings and diagnostics mode are applied again on every pass, and
                        // each pass then waits 250 ms before reading the queue.
                        AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);
                        AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Diagnostics;
                        Thread.Sleep(250);
                        
                        var queuedRecords = AppContext.ProbeCommunicator.GetQueuedDiagnosticsData();
                        if (queuedRecords.Any())
                        {
                            // The probe info is fetched once, on the first data, and is later
                            // stored with the saved beam check.
                            if (_probeInfo == null)
                            {
                                _probeInfo = AppContext.ProbeCommunicator.GetProbeInfo();
                            }
                            
                            // Only the newest record is charted. Recording, however, stores every
                            // queued record from this pass.
                            var record = queuedRecords.Last();
                            if (record.ProfileRange.Any())
                            {
                                var channels = new List<ChartDisplayVariable>();
                                var channelBeamIndices = new List<int>();
                                var range = record.ProfileRange.Select(r => (float) Measurements.ProfileRange.ConvertToDisplayUnit(r)).ToArray();
                                // Snapshots keep one pass consistent even if the UI toggles
                                // averaging or changes the count partway through it.
                                var isAveragingCached = _isAveraging;
                                var averagedNumberOfSamplesCached = _averagingNumberOfSamples;
                                var existingChartCached = _data;
                                // A count of zero marks a fresh average. The grid extent is then
                                // taken from the last range of the current record and stays fixed
                                // while samples accumulate, so the gridded series line up point
                                // for point.
                                if (averagedNumberOfSamplesCached == 0)
                                {
                                    _averagingRange = (float) Measurements.ProfileRange.ConvertToDisplayUnit(record.ProfileRange.Last());
                                }
                                for (var beamIndex = 0; beamIndex < record.Beams.Count; beamIndex++)
                                {
                                    var beam = record.Beams[beamIndex];
                                    // Beams with fewer than two cells are skipped, since two
                                    // neighbouring cells are needed to interpolate.
                                    if (beam.Profile.Count >= 2)
                                    {
                                        ChartDisplayPoint[] points;
                                        if (isAveragingCached)
                                        {
                                            points = GridData(range, beam.Profile.Select(v => (float) v).ToArray());
                                            // Blends with the earlier series only when the
                                            // previous chart holds a series for this beam with the
                                            // same length; otherwise the gridded values start
                                            // over. The running mean is (new + old·n)/(n+1). For
                                            // example, with n=3, old 12 and new 20, the result is
                                            // (20+36)/4 = 14.
                                            if (averagedNumberOfSamplesCached > 0 && (existingChartCached != null) && publishedBeamIndices.TryGetValue(existingChartCached, out var existingBeamIndices) && existingBeamIndices.Contains(beamIndex) && existingChartCached.Variables[existingBeamIndices.IndexOf(beamIndex)].Points.Length == points.Length)
                                            {
                                                var existingPoints = existingChartCached.Variables[existingBeamIndices.IndexOf(beamIndex)].Points;
                                                points = existingPoints
                                                    .Select((p, ix) => new ChartDisplayPoint(p.X,
                                                        (points[ix].Y + (p.Y * averagedNumberOfSamplesCached)) / (averagedNumberOfSamplesCached + 1))).ToArray();
                                            }
                                        }
                                        else
                                        {
                                            // In raw mode each cell becomes a point, with its
                                            // range as X and its SNR as Y.
                                            points = beam.Profile.Select((snr, cellIndex) => new ChartDisplayPoint(range[cellIndex], (float) snr)).ToArray();
                                        }
                                        
                                        if (points.Any())
                                        {
                                            minimumRangeCached = Math.Min(minimumRangeCached, points.First().X);
                                            // In averaging mode the maximum range is not
                                            // accumulated here. Instead the chart's X limit comes
                                            // from the last point of the first series.
                                            if (!isAveragingCached)
                                            {
                                                maximumRangeCached = Math.Max(maximumRangeCached, points.Last().X);
                                            }
                                            minimumValueCached = Math.Min(minimumValueCached, points.Min(p => p.Y));
                                            maximumValueCached = Math.Max(maximumValueCached, points.Max(p => p.Y));
                                            // Colours cycle through the theme palette by beam
                                            // index.
                                            channels.Add(new ChartDisplayVariable(Theme.ChartVariableColors[beamIndex % Theme.ChartVariableColors.Length], points));
                                            channelBeamIndices.Add(beamIndex);
                                        }
                                    }
                                }
                                
                                // A chart is published only after some point has been seen. In
                                // averaging mode this pass must also have produced a series,
                                // because channels.First() is read next.
                                if ((minimumRangeCached != float.MaxValue) && (minimumValueCached != float.MaxValue) && (!isAveragingCached || channels.Any()))
                                {
                                    var data = new ChartDisplayData(Lang.SS_Common_Range + " (" + Measurements.ProfileRange.DisplayUnit.Abbreviation + ")",
                                                            Lang.SS_Measurements_Snr + " (" + Measurements.Snr.DisplayUnit.Abbreviation + ")",
                                                            minimumRangeCached, isAveragingCached ? channels.First().Points.Last().X : maximumRangeCached,
                                                            minimumValueCached, maximumValueCached, channels.ToArray(), 8, 6);
                                    publishedBeamIndices.Add(data, channelBeamIndices);

                                    AppContext.SafeInvoke(() =>
                                    {
                                        Data = data;
                                        if (isAveragingCached)
                                        {
                                            // The incremented count becomes n for the running mean
                                            // on the next pass.
                                            AveragingNumberOfSamples += 1;
                                        }
                                        
                                        if (_isRecording)
                                        {
                                            RecordedData.AddRange(queuedRecords);
                                        }
                                    });
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs when the loop ends after Dispose or when the loop throws, and returns
                    // the probe to data-collection mode.
                    AppContext.ProbeCommunicator.Mode = ProbeOperationMode.DataCollection;
                }
            }) { IsBackground = true }.Start();
        }
        
        private ChartDisplayData _data;
        private bool _isRecording;
        private ProbeInfo _probeInfo;
        private bool _isAveraging;
        private int _averagingNumberOfSamples;
        private float _averagingRange;
        private bool _isDisposed;

        public ChartDisplayData Data 
        {
            get => _data;
            set => SetProperty(ref _data, value);
        }
        
        public List<DiagnosticsSample> RecordedData { get; private set; }
        
        /// <summary>
        /// Any change of the flag, whether starting or stopping, clears RecordedData.
        /// </summary>
        public bool IsRecording
        {
            get => _isRecording;
            set
            {
                if (SetProperty(ref _isRecording, value))
                {
                    RecordedData.Clear();
                }
            }
        }
        
        /// <summary>
        /// Any toggle resets the count to 0, so the next pass resets the grid extent and begins a
        /// fresh average.
        /// </summary>
        public bool IsAveraging
        {
            get => _isAveraging;
            set
            {
                if (SetProperty(ref _isAveraging, value))
                {
                    AveragingNumberOfSamples = 0;
                }
            }
        }
        
        public int AveragingNumberOfSamples
        {
            get => _averagingNumberOfSamples;
            private set => SetProperty(ref _averagingNumberOfSamples, value);
        }
        
        /// <summary>
        /// The analysis and the BeamCheck object are built before IsRecording is cleared, because
        /// that setter empties RecordedData.
        /// </summary>
        public void StopRecordingAndSaveRecordedData(string path)
        {
            // The SNR threshold comes from the open data file's quality-control settings, or is 10
            // when no data file is open.
            var qualityControlWarnings = CalculationsHelper.AnalyzeBeamCheckData(
                        AppContext.DataCollectionModel.DataFile == null ? 10f : AppContext.DataCollectionModel.DataFile.Configuration.QualityControl.SnrThreshold,
                        RecordedData, _probeInfo);
            var beamCheck = new Framework.Data.BeamCheck(Guid.NewGuid(), FrameworkSettings.GetHandheldInfo(), _probeInfo, RecordedData, qualityControlWarnings);
            
            IsRecording = false;
            using (new SlowOperation())
            {
                beamCheck.Serialize().Save(path);
            }
        }

        /// <summary>
        /// Resamples a profile onto 200 evenly spaced points from 0 up to _averagingRange,
        /// interpolating linearly between neighbouring cells. For example, with range [1, 2, 3],
        /// values [10, 20, 30] and an extent of 3, the step is 0.015, and point 100 at 1.5 gives
        /// (0.5·20 + 0.5·10)/1 = 15.
        /// </summary>
        private ChartDisplayPoint[] GridData(float[] range, float[] values)
        {
            const int grid_points = 200;

            var results = new float[grid_points];
            var graph_max = _averagingRange; // range of last bin
            var graph_delta = (graph_max / (grid_points));   // distance between grid points

            var range_index = 0;

            for (var x = 0; x < grid_points; x++)
            {
                var range_value = (x * graph_delta);

                // Grid positions before the first cell get 0.
                if (range_value < range[range_index])
                {
                    results[x] = 0f;
                    continue;
                }

                // range_index only moves forward, because range_value grows with x.
                while (((range_index + 1) < range.Length) && ((range[range_index + 1]) < range_value))
                {
                    range_index++;
                }

                // Positions beyond the last cell interval get 0.
                if ((range_index + 1) >= range.Length)
                {
                    results[x] = 0f;
                }
                else
                {
                    results[x] = ((range_value - range[range_index]) * values[range_index + 1] + (range[range_index + 1] - range_value) * values[range_index]) / (range[range_index + 1] - range[range_index]);
                }
            }

            return results.Select((r, ix) => new ChartDisplayPoint(ix * graph_delta, r)).ToArray();
        }

        /// <summary>
        /// The worker sees the flag only at its next loop check, so up to one more pass can still
        /// run after Dispose.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            
            _isDisposed = true;
        }
    }
}
