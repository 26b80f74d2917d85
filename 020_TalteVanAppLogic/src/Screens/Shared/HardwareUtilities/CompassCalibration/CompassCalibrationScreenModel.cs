/*
 * Drives the compass calibration screen in one of three modes chosen by the constructor: managing
 * calibration files recorded in a session, showing a calibration with no instrument, or running a
 * new real-time calibration on a connected instrument. In the live mode, StartNewCalibration may
 * first wait a delay, then reads orientation and alignment from the instrument. On a worker thread
 * it streams raw compass samples until RequestFinishNewCalibration raises a shared flag. It then
 * computes the calibration, writes it to the instrument and stores a compact copy in the session.
 * The CalibrationData setter disposes each replaced model, and Dispose releases the last one and
 * fires the finished callback.
 */
using CALDAREX;
using CALDAREX.Systems.Compass;
using CALDAREX.Peldetro;
using G4CompassMath.Calculations;
using G4CompassMath.Data;
using G4CompassMath.Enums;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.HardwareDriver;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration
{
    public class CompassCalibrationScreenModel : ScreenModelBase, IDisposable
    {
        private readonly C4ConnectionHolder _c4ConnectionHolder;
        private readonly Action _finishedCallback;

        private bool _isRunningRealTimeCalibration;
        private CompassCalibrationDataModel _calibrationData;
        /// <summary>
        /// Set on the UI thread by RequestFinishNewCalibration and read by the sampling loop on a
        /// worker thread. It is the only thing that ends that loop.
        /// </summary>
        private bool _finishCalibrationRequested;

        private readonly IDataSessionModel _saveToDataSession;
        private readonly IDataSessionModel _manageExistingInDataSession;
        /// <summary>
        /// Backing list for RecordedCalibrations. It is only created in manage-existing mode and
        /// stays null otherwise.
        /// </summary>
        private readonly ObservableCollection<string> _recordedCalibrations;

        private string _selectedRecordedCalibration;

        private bool _isDisposed;

        public BusyStatusModel BusyStatus { get; } = new();
        /// <summary>
        /// Choices run from 0 to 120 seconds. Each label joins the invariant number with the
        /// lower-cased seconds unit, for example 15 followed by the localized word for seconds.
        /// </summary>
        public SelectionField<int> NewCalibrationStartDelaySeconds { get; } = new(Lang.Calibration_StartDelay, new[] { 0, 5, 10, 15, 20, 30, 45, 60, 90, 120 }.Select(v => new SelectionFieldItem<int>(v, $"{v.ToString(NumberFormatInfo.InvariantInfo)} {Lang.Units_TimeSpan_Seconds.ToLowerInvariant()}")));

        #region Constructor

        public CompassCalibrationScreenModel(C4ConnectionHolder c4ConnectionHolder, AdcpSessionInfo adcpSessionInfo, IDataSessionModel saveToDataSession, IDataSessionModel manageExistingInDataSession, Action finishedCallback) : base(Lang.SharedEditing_CompassCalibration)
        {
            _c4ConnectionHolder = c4ConnectionHolder;
            _saveToDataSession = saveToDataSession;
            _manageExistingInDataSession = manageExistingInDataSession;
            _finishedCallback = finishedCallback;

            if (_manageExistingInDataSession != null)
            {
                // Names come from the "/CompassCalibrations" folder with their extensions
                // stripped.
                _recordedCalibrations = new ObservableCollection<string>(_manageExistingInDataSession.RawSession.ListFiles("/CompassCalibrations").Select(Path.GetFileNameWithoutExtension).ToArray());

                // With no recorded files, an empty model is shown. Otherwise, setting
                // SelectedRecordedCalibration below loads the first file through that property's
                // setter.
                if (!_recordedCalibrations.Any())
                    CalibrationData = new CompassCalibrationDataModel((string)null);

                RecordedCalibrations = new ReadOnlyObservableCollection<string>(_recordedCalibrations);
                SelectedRecordedCalibration = _recordedCalibrations.FirstOrDefault();
            }
            else if (c4ConnectionHolder == null)
                CalibrationData = new CompassCalibrationDataModel(adcpSessionInfo);
            else
            {
                AllowNewCalibration = true;
                // Falls back to session info read from the live connection when none was passed
                // in.
                CalibrationData = new CompassCalibrationDataModel(adcpSessionInfo ?? new AdcpSessionInfo(c4ConnectionHolder.C4Connection.Ycp));
            }

            // Restores the last chosen start delay, or 0 if none was saved.
            LoadSettings();
        }

        #endregion

        #region Calibration Running

        public bool AllowNewCalibration { get; }

        public bool IsRunningRealTimeCalibration
        {
            get { return _isRunningRealTimeCalibration; }
            private set { SetProperty(ref _isRunningRealTimeCalibration, value); }
        }

        public CompassCalibrationDataModel CalibrationData
        {
            get { return _calibrationData; }
            private set
            {
                // The old model is disposed only when a different instance replaces it, so
                // assigning the same object again keeps it alive.
                if (_calibrationData != value)
                    _calibrationData?.Dispose();

                SetProperty(ref _calibrationData, value);
            }
        }

        /// <summary>
        /// Does nothing unless the screen was built with a connection. It relies on
        /// _saveToDataSession being set.
        /// </summary>
        public async Task StartNewCalibration(Func<string, bool, Task> showMessageAsync, Func<bool, Task<bool>> showApplyCalibrationQuestionAsync)
        {
            if (!AllowNewCalibration)
                return;

            G4CompassMath.Calculations.CompassCalibration computedCalibration = null;
            string calibrationError = null;
            string updateError = null;

            // A precalibrated instrument needs the user's consent when no original backup exists;
            // declining aborts the run. Both the current calibration file and the backup are then
            // deleted from the session.
            if (CalibrationData.IsPrecalibrated)
            {
                if (!_saveToDataSession.RawSession.FileExists(DataSessionUtilities.CompassCalibrationOriginalBackupFilePath))
                {
                    if (!await showApplyCalibrationQuestionAsync(false))
                        return;
                }

                _saveToDataSession.RawSession.DeleteFile(DataSessionUtilities.CompassCalibrationFilePath);
                _saveToDataSession.RawSession.DeleteFile(DataSessionUtilities.CompassCalibrationOriginalBackupFilePath);
                _saveToDataSession.HasUnsavedChanges = true;
            }

            // The delay choice is persisted before waiting, so it is kept even if the run later
            // fails.
            SaveSettings();

            // With 15 selected, the screen waits 15 seconds with the running flag off before
            // sampling starts.
            int setupDelay = NewCalibrationStartDelaySeconds.SelectedNativeValue;
            if (setupDelay > 0)
            {
                // Wait for unsteadiness to decay
                IsRunningRealTimeCalibration = false;
                await Task.Delay(TimeSpan.FromSeconds(setupDelay));
            }

            // The flag is reset before the running state turns on. RequestFinishNewCalibration
            // ignores calls while not running, so no request can be lost in between.
            _finishCalibrationRequested = false;
            // The new model keeps only the serial number. The setter disposes the previous model.
            CalibrationData = new CompassCalibrationDataModel(CalibrationData.InstrumentSerialNumber);
            IsRunningRealTimeCalibration = true;

            // All instrument I/O runs off the UI thread. Results leave through the captured locals
            // computedCalibration and calibrationError.
            await Task.Run(() =>
            {
                try
                {
                    // Read values from instrument
                    var setupValue = _c4ConnectionHolder.C4Connection.Ycp.GetVarValue("Setup", timeoutMs: 3000);
                    // 255 is used when the setup item is missing.
                    var orientation = (byte)setupValue.GetItemValue("userSetup.sensorOrientation", (byte)255);
                    var compMode = 0;
                    var info = _c4ConnectionHolder.C4Connection.Ycp.GetVarValue("Info", timeoutMs: 3000);
                    // Reads nine alignment items, indexed 0 to 8, and substitutes NaN for any that
                    // are missing.
                    var compassAlignment = Enumerable.Range(0, 9).Select(ix => info.GetItemValue<double>("compassInfo.alignmentMatrix." + ix.ToString(NumberFormatInfo.InvariantInfo), double.NaN)).ToArray();
                    var currentSet = new CompassInfo((int)orientation, compMode, compassAlignment);
                    _c4ConnectionHolder.C4Connection.Ycp.SendCommand("Compass_HotCal2");
                    _c4ConnectionHolder.C4Connection.Ycp.WaitForResultPacket(PeldetroDataType.Byte, timeoutMs: 4000);
                    var prealign = new double[3, 3];
                    // Fills prealign in row-major order, so index 5 goes to row 1, column 2.
                    for (var ix = 0; ix < compassAlignment.Length; ix++)
                        prealign[ix / 3, ix % 3] = compassAlignment[ix];

                    var rawData = new List<CalSample>();

                    // The gate is closed in the finally block whatever happens. A failure while
                    // closing surfaces as an IOException carrying the communication-error text.
                    var gate = _c4ConnectionHolder.C4Connection.ConnectGate("COMPASS");
                    try
                    {
                        var compassDriver = new CompassDriver(gate.Ycp);
                        Thread.Sleep(TimeSpan.FromMilliseconds(500));
                        // If retrying the start gives up, the worker returns with neither a
                        // calibration nor an error, and the method later ends without a message.
                        if (!C4Helper.RetryOnC4Exception(() =>
                            {
                                compassDriver.PrepareCal(3);
                                compassDriver.Start();
                            }))
                            return;

                        // Progress is pushed to the UI at most once every 200 ms.
                        var reportInterval = TimeSpan.FromMilliseconds(200);
                        var nextReport = DateTime.UtcNow + reportInterval;

                        while (!_finishCalibrationRequested)
                        {
                            CompassRawSample sample;
                            try
                            {
                                // Each wait times out after 1 s and loops back to check the flag,
                                // so a finish request takes effect within about a second even with
                                // no samples.
                                sample = compassDriver.WaitSample(timeoutMs: 1000);
                            }
                            catch (C4Exception c4Exception) when (c4Exception.Code == ErrorCode.ResponseTimeout)
                            {
                                continue; // Expects to get a lot of "timeout" exceptions, retry by continuing main loop
                            }

                            // Samples are collected only when the model's data type is RealTime;
                            // otherwise they are discarded.
                            if (CalibrationData.DataType == CompassCalibrationDataType.RealTime)
                            {
                                var mag = new XyzData(sample.mx, sample.my, sample.mz);
                                var accl = new XyzData(sample.ax, sample.ay, sample.az);

                                double heading = 0;
                                double pitch = 0;
                                double roll = 0;
                                double drift = 0; // currently unused
                                // Heading, pitch and roll come from the current alignment and
                                // orientation. They only feed the coverage plots; the raw values
                                // go to rawData.
                                CompassG2Math.ComputeHPR_withTilt(accl.X, accl.Y, accl.Z, mag.X, mag.Y, mag.Z, currentSet.GetAlignmentMatrix2D(), (byte)currentSet.SystemOrientation, ref heading, ref pitch, ref roll, ref drift);

                                rawData.Add(new CalSample(new CalPoint(accl.X, accl.Y, accl.Z), new CalPoint(mag.X, mag.Y, mag.Z)));

                                CalibrationData.PitchCoverage.AddPoint(heading, pitch);
                                CalibrationData.RollCoverage.AddPoint(heading, roll);

                                if (nextReport < DateTime.UtcNow)
                                {
                                    nextReport = DateTime.UtcNow + reportInterval;
                                    // The bound model properties are updated through the
                                    // dispatcher. The duration is measured from the model's
                                    // CalibrationTime.
                                    PlatformUtilities.DispatcherInvoke(() =>
                                    {
                                        CalibrationData.CalibrationDuration = DateTime.UtcNow - CalibrationData.CalibrationTime;
                                        CalibrationData.SampleCount = rawData.Count;
                                    });
                                }
                            }
                        }
                    }
                    finally
                    {
                        try
                        {
                            gate.Close();
                        }
                        catch (Exception ex)
                        {
                            throw new IOException(Lang.Calibration_InstrumentCommunicationError, ex);
                        }
                    }

                    // An empty run becomes an IOException with the no-data text, which the outer
                    // catch turns into the message shown to the user.
                    if (!rawData.Any())
                        throw new IOException(Lang.Common_NoData);

                    try
                    {
                        computedCalibration = new G4CompassMath.Calculations.CompassCalibration();
                        computedCalibration.AddRawData(rawData, rawData.Count);
                        computedCalibration.CompSetup = new CompassSetup((CompassOrientation)currentSet.CompassOrientation, (SystemOrientation)currentSet.SystemOrientation, prealign);
                        computedCalibration.CompCheck = new CompassCheck();
                        computedCalibration.CalibrationTime = CalibrationData.CalibrationTime;
                        computedCalibration.CalibrationDuration = CalibrationData.CalibrationDuration;

                        // Automatic calibration type and bin size. Any failure in this block is
                        // rewrapped as a calibration-failed IOException.
                        computedCalibration.ComputeAll(CalType.kCompassCal_Auto, BinSizes.kBinSize_Auto.Translate(), false);

                        computedCalibration.CalibrationDuration = CalibrationData.CalibrationDuration; // override with slightly more accurate version from client app
                    }
                    catch (Exception ex)
                    {
                        throw new IOException(Lang.Calibration_CompassCalibrationFailed, ex);
                    }
                }
                catch (Exception ex) when (C4Helper.IsCommonOrC4Exception(ex))
                {
                    calibrationError = ex.Message;
                    if (C4Helper.IsC4Exception(ex))
                        calibrationError = Lang.Calibration_InstrumentCommunicationError;
                }
            });

            IsRunningRealTimeCalibration = false;
            // Ends the busy state a finish request started, whether the run succeeded or failed.
            BusyStatus.FinishUIBlockingOperation();

            if (calibrationError != null)
            {
                await showMessageAsync(calibrationError, true);
                return;
            }

            // Null without an error happens only when starting the compass driver gave up.
            if (computedCalibration == null)
                return;

            // A second worker writes the results into the instrument's CompassCalInfo variable
            // with retries, then refreshes the cached session info.
            await Task.Run(() =>
            {
                try
                {
                    var masterPass = computedCalibration.MasterPass; // pass full calibration set into the local variable before sending to the c4 service
                    C4Helper.RetryOnC4Exception(() =>
                    {
                        var compassCalInfo = _c4ConnectionHolder.C4Connection.Ycp.GetVarValue("CompassCalInfo", timeoutMs: 3000);
                        compassCalInfo["calibrationTime"].Set<DateTime>("", CalibrationData.CalibrationTime);
                        // The duration is encoded as an offset from 2000-01-01 UTC, so 90 s is
                        // stored as 2000-01-01 00:01:30.
                        compassCalInfo["calibrationDuration"].Set<DateTime>("", new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc).Add(computedCalibration.CalibrationDuration));
                        compassCalInfo["sampleCount"].Set<int>("", computedCalibration.RawPoints.Count);
                        compassCalInfo["hardIronMatrix[0]"].Set<float>("", (float)masterPass.Coefs.HardIronOffsets.X);
                        compassCalInfo["hardIronMatrix[1]"].Set<float>("", (float)masterPass.Coefs.HardIronOffsets.Y);
                        compassCalInfo["hardIronMatrix[2]"].Set<float>("", (float)masterPass.Coefs.HardIronOffsets.Z);
                        for (int ix = 0; ix < 9; ix++)
                            compassCalInfo["softIronMatrix[" + ix.ToString(NumberFormatInfo.InvariantInfo) + "]"].Set<float>("", (float)masterPass.Coefs.RsSoftIronMatrix3X3[ix]);

                        compassCalInfo["meanMagneticField"].Set<float>("", (float)masterPass.Statistics.MeanMagnitude);
                        compassCalInfo["calibrationError"].Set<float>("", (float)masterPass.Statistics.CalErrorInDegrees);
                        // Always fills 36 chart slots. With 30 check-line points, slots 30 to 35
                        // get NaN.
                        for (int ix = 0; ix < 36; ix++)
                            compassCalInfo["errorDistributionChart[" + ix.ToString(NumberFormatInfo.InvariantInfo) + "]"].Set<float>("", (float)(ix >= computedCalibration.MagneticErrorCheckLine.CheckPlotPolyLineList.Count ? double.NaN : computedCalibration.MagneticErrorCheckLine.CheckPlotPolyLineList[ix].ErrorInDegrees));
                        // Tilt bands are rounded to whole degrees before narrowing to short.
                        compassCalInfo["pitchMin"].Set<short>("", (short)Math.Round(computedCalibration.TiltScore.PitchBandMinInDegrees));
                        compassCalInfo["pitchMax"].Set<short>("", (short)Math.Round(computedCalibration.TiltScore.PitchBandMaxInDegrees));
                        compassCalInfo["rollMin"].Set<short>("", (short)Math.Round(computedCalibration.TiltScore.RollBandMinInDegrees));
                        compassCalInfo["rollMax"].Set<short>("", (short)Math.Round(computedCalibration.TiltScore.RollBandMaxInDegrees));
                        _c4ConnectionHolder.C4Connection.Ycp.SetVarValue("CompassCalInfo", compassCalInfo, timeoutMs: 4000);
                    });
                    _c4ConnectionHolder.UpdateAdcpSessionInfo();
                }
                catch (Exception ex) when (C4Helper.IsCommonOrC4Exception(ex))
                {
                    updateError = Lang.Calibration_InstrumentCommunicationError;
                }
            });

            // The session copy is saved even when the instrument update failed; that error is
            // shown only afterwards.
            _saveToDataSession.RawSession.PutBinary(DataSessionUtilities.CompassCalibrationFilePath, GetCompactData(computedCalibration));
            _saveToDataSession.HasUnsavedChanges = true;

            if (updateError != null)
                await showMessageAsync(updateError, true);
        }

        /// <summary>
        /// The calibration in its .ccal file form.
        /// </summary>
        private static byte[] GetCompactData(G4CompassMath.Calculations.CompassCalibration calibration)
        {
            // The calibration library saves to a path, so a temporary file carries the bytes and
            // is released by the using declaration. A false return from the save becomes an
            // IOException.
            using var file = TemporaryStorageManager.GetTemporaryFile();
            if (!calibration.SaveToCcalFile((string)file))
                throw new IOException(Lang.Calibration_CompassCalibrationFailed);
            return File.ReadAllBytes((string)file);
        }

        /// <summary>
        /// Ignored when no run is active or a finish was already requested. The busy state it
        /// starts is ended by StartNewCalibration once the worker returns.
        /// </summary>
        public void RequestFinishNewCalibration()
        {
            if (!_isRunningRealTimeCalibration)
                return;

            if (_finishCalibrationRequested)
                return;

            _finishCalibrationRequested = true;

            BusyStatus.StartUIBlockingOperation(Lang.Common_CompassCalibration);
        }
        #endregion

        #region Manage Existing Calibrations

        public ReadOnlyObservableCollection<string> RecordedCalibrations { get; }
        /// <summary>
        /// Loading happens only when the value actually changes. Null shows an empty model.
        /// Otherwise the stored bytes are copied to a temporary file because the calibration loads
        /// from a path, and the serial number is guessed from the file name. Errors are written to
        /// the console and rethrown.
        /// </summary>
        public string SelectedRecordedCalibration
        {
            get { return _selectedRecordedCalibration; }
            set
            {
                if (!SetProperty(ref _selectedRecordedCalibration, value))
                    return;

                try
                {
                    if (SelectedRecordedCalibration == null)
                        CalibrationData = new CompassCalibrationDataModel((string)null);
                    else
                    {
                        using var calibrationTempFile = TemporaryStorageManager.GetTemporaryFile();
                        var calibrationPath = DataSessionUtilities.GetCalibrationFilePath(_selectedRecordedCalibration);
                        var sn = DataSessionUtilities.AttemptToGuessInstrumentSerialNumberFromCalibrationFileName(calibrationPath);
                        File.WriteAllBytes((string)calibrationTempFile, _manageExistingInDataSession.RawSession.GetBinary(calibrationPath));
                        var calibration = new G4CompassMath.Calculations.CompassCalibration((string)calibrationTempFile);
                        CalibrationData = new CompassCalibrationDataModel(sn, calibration);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// After deleting the file and marking the session unsaved, the first remaining name is
        /// selected. When none remains, that is null, which shows an empty model.
        /// </summary>
        public void DeleteSelectedRecordedCalibration()
        {
            if (_selectedRecordedCalibration == null)
                return;
            _saveToDataSession.RawSession.DeleteFile(DataSessionUtilities.GetCalibrationFilePath(_selectedRecordedCalibration));
            _saveToDataSession.HasUnsavedChanges = true;

            _recordedCalibrations.Remove(_selectedRecordedCalibration);
            SelectedRecordedCalibration = _recordedCalibrations.FirstOrDefault();
        }
        /// <summary>
        /// Writes the stored bytes to exportPath as they are.
        /// </summary>
        public void ExportSelectedRecordedCalibration(string exportPath)
        {
            if (_selectedRecordedCalibration == null)
                return;
            var bytes = _saveToDataSession.RawSession.GetBinary(DataSessionUtilities.GetCalibrationFilePath(_selectedRecordedCalibration));
            File.WriteAllBytes(exportPath, bytes);
        }
        /// <summary>
        /// Constructing the calibration from the file checks that it can be read, and throws if
        /// not. A name already present in the session raises an IOException before anything is
        /// stored. The imported entry is then selected, which loads it through the setter.
        /// </summary>
        public void ImportCompassCalibration(string importPath)
        {
            // Ensure the calibration is valid
            var calibration = new G4CompassMath.Calculations.CompassCalibration(importPath);

            var calibrationPath = DataSessionUtilities.GetCalibrationFilePath(Path.GetFileName(importPath));
            if (_saveToDataSession.RawSession.FileExists(calibrationPath))
                throw new IOException(Lang.Common_FileAlreadyExists);

            _saveToDataSession.RawSession.PutBinary(calibrationPath, File.ReadAllBytes(importPath));
            _saveToDataSession.HasUnsavedChanges = true;
            _recordedCalibrations.Add(Path.GetFileNameWithoutExtension(calibrationPath));
            SelectedRecordedCalibration = _recordedCalibrations.Last();
        }
        #endregion

        #region Settings

        /// <summary>
        /// Stored as a property bag under the class name and written out immediately.
        /// </summary>
        private void SaveSettings()
        {
            var pB = new PropertyBag();
            pB.SetInt(nameof(NewCalibrationStartDelaySeconds), NewCalibrationStartDelaySeconds.SelectedNativeValue);

            AppLogicSettings.LocalSettings.SetPropertyBag(nameof(CompassCalibrationScreenModel), pB);
            AppLogicSettings.Save();
        }

        private void LoadSettings()
        {
            var settings = AppLogicSettings.LocalSettings.GetPropertyBag(nameof(CompassCalibrationScreenModel), null);
            // A missing bag or key gives 0, meaning no start delay.
            NewCalibrationStartDelaySeconds.SelectedNativeValue = settings?.GetInt(nameof(NewCalibrationStartDelaySeconds), 0) ?? 0;
        }

        #endregion

        #region IDisposable Support

        public void Dispose()
        {
            // Repeated calls do nothing. The first call disposes the current model and invokes the
            // finished callback through the dispatcher.
            if (_isDisposed)
                return;

            _isDisposed = true;
            CalibrationData?.Dispose();
            PlatformUtilities.DispatcherInvoke(_finishedCallback);
        }

        #endregion
    }
}
