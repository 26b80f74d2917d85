/*
 * Shows live echo amplitude profiles for up to five beams of a connected instrument on a chart,
 * and can record a short run of pings into a data session. The constructor builds the chart,
 * restores the saved legend layout and starts a background thread. That thread connects,
 * configures every beam, then pings in a loop, pushing each result and each counter change to the
 * UI thread through dispatcher calls. Recording is driven by the IsRecording flag, which the
 * worker reads once per ping. Dispose sets _isDisposed to end the worker, which then posts the
 * finished callback, and saves the legend layout.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using CALDAREX.MiniPing;
using CALDAREX.Ycp;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Framework.Data;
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
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    using DataSession = TalteVan.Framework.Data.SessionStorage.DataSession;
    public sealed class BeamCheckScreenModel : ScreenModelBase, IDisposable
    {
        private readonly YcpMaster _ycpMaster;
        private readonly Action _finishedCallback;

        /// <summary>
        /// Fixed number of chart layers. Beams the device reports beyond this count are configured
        /// but never drawn, and layers past the device's beam count receive null data.
        /// </summary>
        public int NumberOfBeams { get; } = 5;

        /// <summary>
        /// -1 means every beam is drawn; any other value draws only the layer at that index and
        /// clears the others.
        /// </summary>
        private int _selectedBeam = -1;
        private bool _isRecording;
        private int _numberOfSamplesRecorded;

        /// <summary>
        /// Target for finished recordings; when it is null, recording is not offered.
        /// </summary>
        private readonly DataSession _saveRecordedFilesToSession;

        private bool _isDisposed;

        public BeamCheckScreenModel(YcpMaster ycpMaster, DataSession saveRecordedFilesToSession, Action finishedCallback) : base(Lang.Common_BeamCheck)
        {
            _ycpMaster = ycpMaster;
            _saveRecordedFilesToSession = saveRecordedFilesToSession;
            _finishedCallback = finishedCallback;

            // Recording is offered only when a session exists and it is a data collection session.
            IsRecordingAllowed = _saveRecordedFilesToSession is not null && _saveRecordedFilesToSession.IsDataCollection;

            PropertyBag settings = SettingsManager.LoadSettings(nameof(BeamCheckScreenModel));

            // The 6.0 converted as a depth matches the 600 cm range that BackgroundWorker
            // configures for each beam.
            XyzRange defaultRanges = new(0.0, 0.0, 0.0, 200.0, Measurements.Depth.ConvertToDisplayUnit(6.0), 100.0);

            var configuration = new ChartConfiguration(
                new AxisConfiguration(Lang.Measurements_Amplitude, true, Visibility.Hidden, Visibility.Hidden, Measurements.Amplitude, false, 1.0),
                new AxisConfiguration(Lang.Common_Range, true, Visibility.Hidden, Visibility.Hidden, Measurements.Distance, true, double.NaN),
                false, true);

            Chart = new ChartModel(configuration, IntSize.Zero, defaultRanges.XRange, defaultRanges.YRange, defaultRanges.ZRange);

            // One layer per beam, named with its 1-based number. Colors cycle through the modulo,
            // so with a palette of three colors, beam index 4 takes color 1.
            for (int i = 0; i < NumberOfBeams; i++)
                Chart.AddLayer(new SimpleLineLayer(Lang.Common_Beam + " " + (i + 1).ToString(NumberFormatInfo.CurrentInfo), VerticalAxisSide.Left)
                {
                    LineColor = Colors.DefaultMultiLineColors[i % Colors.DefaultMultiLineColors.Count]
                });

            Chart.AddFrameElement(new Legend(Chart)
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            });

            // Saved legend placement and visibility override the defaults just set; each getter is
            // given the current value to return when the key is absent.
            var v = Chart.GetLegend()!;
            v.HorizontalAlignment = settings.GetEnum<HorizontalAlignment>(nameof(Legend.HorizontalAlignment), v.HorizontalAlignment);
            v.VerticalAlignment = settings.GetEnum<VerticalAlignment>(nameof(Legend.VerticalAlignment), v.VerticalAlignment);
            v.IsVisible = settings.GetBool(nameof(Legend.IsVisible), v.IsVisible);

            Chart.SetAllAxesAutoScaled(false);

            // Switching the horizontal axis to auto scale is turned into a reset. Auto scaling is
            // switched back off and the default ranges are restored, so the axes never follow the
            // data.
            Chart.PropertyChanged += (_, args) =>
            {
                if (nameof(Chart.IsHorizontalAxisAutoScaled).Equals(args.PropertyName) && Chart.IsHorizontalAxisAutoScaled)
                {
                    Chart.SetAllAxesAutoScaled(false);
                    Chart.SetRanges(defaultRanges.XRange, defaultRanges.YRange, defaultRanges.ZRange);
                }
            };

            // A background thread cannot keep the process alive; this one runs until Dispose sets
            // _isDisposed.
            new Thread(BackgroundWorker) { IsBackground = true }.Start();
        }



        public ChartModel Chart { get; }

        public int SelectedBeam
        {
            get => _selectedBeam;
            set => SetProperty(ref _selectedBeam, value);
        }

        public bool IsRecordingAllowed { get; }

        public bool IsRecording
        {
            get => _isRecording;
            set => SetProperty(ref _isRecording, value);
        }

        public int NumberOfSamplesRecorded
        {
            get => _numberOfSamplesRecorded;
            set => SetProperty(ref _numberOfSamplesRecorded, value);
        }

        /// <summary>
        /// Runs on the worker thread. The outer loop opens a fresh client after any common or C4
        /// exception, so a dropped connection is retried until disposal. Other exceptions leave the
        /// method, but the finally still posts the finished callback.
        /// </summary>
        public void BackgroundWorker()
        {
            try
            {
                // Declared outside both loops so that the start time of an open recording survives
                // into the pass that stores the file.
                DateTime currentRecordingFileStartTime = DateTime.UtcNow;

                while (!_isDisposed)
                {
                    MiniPingClient miniPingClient = new MiniPingClient(_ycpMaster);
                    try
                    {
                        miniPingClient.Init(null);
                        // _isDisposed is rechecked after each blocking device call so that
                        // disposal ends the thread without waiting for another step.
                        if (_isDisposed) return;
                        MiniPingSysInfo sysInfo = miniPingClient.SystemInfo ?? throw new IOException($"{nameof(miniPingClient)}.{nameof(miniPingClient.SystemInfo)} received was null");
                        if (_isDisposed) return;

                        // Every beam the device reports gets the same settings: 5 cm blanking, a 5
                        // cm pulse and a 600 cm range.
                        MiniPingConfig3 cfg = new((int)sysInfo.beamCount) { use16bitData = true, f0divider = 8, useSineCosine = false };
                        for (int i = 0; i < sysInfo.beamCount; i++)
                        {
                            MiniPingBeamConfig3 c = new() { receiverAttenuation = false, blankLengthInCm = 5, pulseLengthInCm = 5, rangeInCm = 600 };
                            cfg.beamConfiguration[i] = c;
                        }

                        miniPingClient.Prestart(cfg, null, null);
                        // Prestart must leave the client ready before any ping is run.
                        if (!miniPingClient.IsReady) throw new IOException($"{nameof(miniPingClient)}.{nameof(miniPingClient.IsReady)} is false");
                        if (_isDisposed) return;
                        cfg = miniPingClient.Info?.cfg ?? throw new IOException($"{nameof(miniPingClient)}.{nameof(miniPingClient.Info.cfg)} is null");


                        while (!_isDisposed)
                        {
                            // Read once per pass, so the start, stop and counting steps below all
                            // act on the same value even if the UI changes it meanwhile.
                            bool isRecording = IsRecording;

                            // Start of a recording: a new temporary file is assigned to the
                            // client, the start time is taken for the later file name, and a
                            // leftover count is reset.
                            if (isRecording && string.IsNullOrEmpty(miniPingClient.RecordingPath))
                            {
                                miniPingClient.RecordingPath = TemporaryStorageManager.GetTemporaryFile(".beamcheck");

                                currentRecordingFileStartTime = DateTime.UtcNow;

                                if (NumberOfSamplesRecorded != 0)
                                    PlatformUtilities.DispatcherInvoke(() => NumberOfSamplesRecorded = 0);
                            }

                            // End of a recording: the path is cleared first so the client stops
                            // writing. The file is then copied into the session under
                            // /BeamCheckData, named by its UTC start time in yyyyMMdd-HHmmss form,
                            // and the count is reset. A recording with no samples is not stored.
                            if (!isRecording && !string.IsNullOrEmpty(miniPingClient.RecordingPath))
                            {
                                string fileNameCached = miniPingClient.RecordingPath;
                                miniPingClient.RecordingPath = null;

                                if (NumberOfSamplesRecorded > 0)
                                {
                                    PlatformUtilities.DispatcherInvoke(() =>
                                    {
                                        // The session may have been disposed since the screen
                                        // opened. In that case the copy is skipped, but the count
                                        // is still reset.
                                        if (_saveRecordedFilesToSession is not null && !_saveRecordedFilesToSession.IsDisposed)
                                        {
                                            using Stream s = PortableIO.FileOpenRead(fileNameCached);
                                            _saveRecordedFilesToSession.PutData(PortableIO.PathCombine("/BeamCheckData", currentRecordingFileStartTime.ToString("yyyyMMdd-HHmmss") + ".beamcheck"), s);
                                        }
                                        NumberOfSamplesRecorded = 0;
                                    });
                                }
                            }

                            MiniPingData? pingData;
                            // A failed ping ends the pass without counting a sample; the outer
                            // loop then reconnects.
                            pingData = miniPingClient.RunOnePing(null, -1);

                            // Counted on the UI thread. Once the count passes 100, that is on the
                            // 101st counted ping, recording is switched off, and a later pass
                            // stores the file.
                            if (isRecording && !string.IsNullOrEmpty(miniPingClient.RecordingPath))
                                PlatformUtilities.DispatcherInvoke(() =>
                                {
                                    NumberOfSamplesRecorded++;
                                    if (_numberOfSamplesRecorded > 100)
                                        IsRecording = false;
                                });

                            if (_isDisposed) return;
                            if (pingData is null) throw new InvalidDataException("PingData is null");

                            // Snapshot, so every beam in this frame is filtered against the same
                            // selection.
                            int selectedBeamCached = _selectedBeam;

                            //Pulling data is not MMVM-compatible, so we need to invoke a lambda to push data processed in this worker thread to UI thread.
                            var data = Enumerable.Range(0, NumberOfBeams).Select(beamIndex =>
                            {
                                // Returning null for beams the device lacks or that are not
                                // selected clears those layers when the data is applied.
                                if (beamIndex >= pingData.BeamData.Length) return null;
                                if (selectedBeamCached != -1 && beamIndex != selectedBeamCached) return null;

                                MiniPingBeamInfo3 i = pingData.Info.beamInfo[beamIndex];
                                // Each point pairs a sample's amplitude with its depth,
                                // rangeOffsetM + rangeScaleM * index, in display units. With an
                                // offset of 0.05 and a scale of 0.01, sample 100 lies at 1.05
                                // before conversion.
                                return pingData.BeamData[beamIndex].Amplitude.Select(
                                    (a, ix) => new XyData(a, (Measurements.Depth.ConvertToDisplayUnit(i.rangeOffsetM + i.rangeScaleM * ix)))).ToArray();

                            }).ToArray();

                            // Layer i receives data[i]. The disposed check keeps this from
                            // touching a chart that Dispose has already disposed.
                            PlatformUtilities.DispatcherInvoke(() =>
                            {
                                if (_isDisposed) return;
                                for (int i = 0; i < NumberOfBeams; i++)
                                    ((SimpleLineLayer)Chart.Layers[i]).SetData(data[i]);
                            });
                        }
                    }
                    catch (Exception e) when (C4Helper.IsCommonOrC4Exception(e)) { }
                    finally { try { miniPingClient.Stop(null); } catch (Exception e) when (C4Helper.IsCommonOrC4Exception(e)) { } }
                }
            }
            finally
            {
                // Posted to the UI thread however the worker ends, including disposal and
                // exceptions outside the filter.
                if (_finishedCallback is not null) PlatformUtilities.DispatcherInvoke(() => _finishedCallback());
            }
        }

        /// <summary>
        /// An active recording is switched off through the field, without a change notification.
        /// The thread then sleeps two seconds so the worker can close and store the file before
        /// _isDisposed ends its loop. After that the legend layout is saved, ignoring common
        /// exceptions, and the chart is disposed.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;

            if (_isRecording)
            {
                _isRecording = false;
                Thread.Sleep(2000);
            }
            _isDisposed = true;

            try
            {
                PropertyBag settings = new PropertyBag();
                Legend legend = Chart.GetLegend();
                settings.SetEnum(nameof(Legend.HorizontalAlignment), legend.HorizontalAlignment);
                settings.SetEnum(nameof(Legend.VerticalAlignment), legend.VerticalAlignment);
                settings.SetBool(nameof(Legend.IsVisible), legend.IsVisible);
                SettingsManager.SaveSettings(nameof(BeamCheckScreenModel), settings);
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e)) { }

            Chart.Dispose();
        }
    }
}
