/*
 * Writes each LabAdv extended sample as one delimited text row, and splits the stream into
 * consecutive time-sliced files. WriteSample uses the sample's UTC time to decide whether the
 * current file's period has ended. If it has, WriteSample closes the writer, picks the new file's
 * start time, saves a copy of the current configuration beside it, opens the .csv file and writes
 * the header row. The column list built once by InitFields supplies both the header and every
 * row's cells, in the same order. Dispose closes the open writer, and a row for that same file
 * arriving later is dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.DocumentView;
using TalteVan.Units;

namespace TalteVan.UI.Views.LabAdv.Data
{
    public class LabAdvDataLogger : ModelBase, IDisposable
    {
        /// <summary>
        /// Read on every sample and inside the column lambdas, so configuration and probe info are
        /// taken live rather than captured once.
        /// </summary>
        private readonly LabAdvViewModel _labAdvViewModel;
        /// <summary>
        /// Writer for the current .csv file. It is null until the first accepted sample and is
        /// replaced at each rollover.
        /// </summary>
        private StreamWriter _writer;
        /// <summary>
        /// UTC time at which the current file's period ends. Its starting value of
        /// MinAcceptableUtcTime marks that no file has been opened yet, which WriteSample tests to
        /// choose the first-file branch.
        /// </summary>
        private DateTime _nextFileStartTime = GlobalConstants.MinAcceptableUtcTime;
        /// <summary>
        /// Columns in output order, set once by the constructor.
        /// </summary>
        private IList<LabAdvDataLoggerField> _fields;
        private bool _isDisposed;

        public LabAdvDataLogger(LabAdvViewModel labAdvViewModel)
        {
            _labAdvViewModel = labAdvViewModel;
            InitFields();
        }

        public void WriteSample(LabAdvExtendedSample sample)
        {
            // Samples without a valid timestamp are skipped entirely. This also guarantees that
            // the first accepted sample passes the rollover test, because _nextFileStartTime
            // starts at this same minimum.
            if (sample.RawSample.Time < GlobalConstants.MinAcceptableUtcTime)
            {
                return;
            }

            var configuration = _labAdvViewModel.Configuration;
            // Rollover happens when the sample has reached or passed the end of the current file's
            // period, or when no file is open yet.
            if (sample.RawSample.Time >= _nextFileStartTime)
            {
                if (_writer != null)
                {
                    _writer.Dispose();
                }

                DateTime fileStartTime;

                // For later files, the start steps forward from the previous boundary in whole
                // periods, so files stay aligned even after a gap. Example with 10 minutes per
                // file: the boundary is 12:20 and the sample is at 12:47. The loop goes to 12:30
                // and then 12:40, and stops because 12:50 is not before 12:47. The file starts at
                // 12:40 and the next boundary is 12:50.
                if (_nextFileStartTime > GlobalConstants.MinAcceptableUtcTime)
                {
                    fileStartTime = _nextFileStartTime;
                    while (fileStartTime.AddMinutes(configuration.FileLoggingMinutesPerFile) < sample.RawSample.Time)
                    {
                        fileStartTime = fileStartTime.AddMinutes(configuration.FileLoggingMinutesPerFile);
                    }
                    _nextFileStartTime = fileStartTime.AddMinutes(configuration.FileLoggingMinutesPerFile);
                }
                else
                {
                    // The first file starts at the sample's own time. With 10 minutes per file and
                    // a sample at 12:03:20, the next boundary is 12:13:20. With snapping on, the
                    // minute is truncated to a multiple of the period, giving 12:10:00, so later
                    // files fall on whole periods and the first file is shorter.
                    fileStartTime = sample.RawSample.Time;
                    _nextFileStartTime = fileStartTime.AddMinutes(configuration.FileLoggingMinutesPerFile);
                    if (configuration.FileLoggingIntervalSnapping)
                    {
                        // Rebuilt as a UTC DateTime with seconds and sub-second parts dropped.
                        _nextFileStartTime = new DateTime(_nextFileStartTime.Year, _nextFileStartTime.Month, _nextFileStartTime.Day, _nextFileStartTime.Hour, _nextFileStartTime.Minute / configuration.FileLoggingMinutesPerFile * configuration.FileLoggingMinutesPerFile, 0, DateTimeKind.Utc);
                    }
                }

                // A copy of the configuration is written for every new data file. It has the same
                // start-time-based name but the .labadv_config extension, so each .csv sits next
                // to the settings in effect when it was opened.
                File.WriteAllText(LabAdvUtilities.GetLogFileName(_labAdvViewModel.Configuration.FileLoggingLocation, ".labadv_config", fileStartTime), _labAdvViewModel.Configuration.Serialize().ToStringIndented());

                string logFileExtension = ".csv";
                // The file stream gets a 1 MiB buffer, so rows may sit in memory until the buffers
                // fill or the writer is disposed at the next rollover or in Dispose.
                _writer = new StreamWriter(File.Create(LabAdvUtilities.GetLogFileName(configuration.FileLoggingLocation, logFileExtension, fileStartTime), 1024 * 1024), Encoding.UTF8);

                // The header row is written once per file, joined with the same configured
                // separator as the data rows.
                _writer.WriteLine(string.Join(configuration.FieldSeparator, _fields.Select(f => f.Header)));
            }

            // If Dispose has already closed the writer and no rollover has replaced it, this write
            // throws ObjectDisposedException and the row is discarded without notice.
            try
            {
                _writer.WriteLine(string.Join(configuration.FieldSeparator, _fields.Select(f => f.GetValue(sample))));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// Builds the fixed column list. The value lambdas read _labAdvViewModel each time they
        /// run, so a changed mounting correction or new probe info shows up in the next row. Beams
        /// are labelled 1 to 3 for indices 0 to 2. The third noise-level column is NaN for a
        /// two-beam probe, which the field writes as an empty cell. A calibration age of
        /// int.MaxValue is also written empty. Times carry two fractional-second digits.
        /// </summary>
        private void InitFields()
        {
            _fields = new List<LabAdvDataLoggerField>
                      {
                          new LabAdvDataLoggerField(Lang.SS_Common_Operation, s => s.Operation.ToString()),
                          new LabAdvDataLoggerField(Lang.SS_Common_UtcTime, s => s.RawSample.Time.ToString("yyyy-MM-dd HH:mm:ss.ff", GlobalConstants.CurrentCulture)),
                          new LabAdvDataLoggerField(Lang.SS_Common_LocalTime, s => s.RawSample.Time.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.ff", GlobalConstants.CurrentCulture)),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_RawVelocity + "." + Lang.SS_Common_X, Measurements.WaterSpeed, s => s.RawSample.Adv.Velocity.X),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_RawVelocity + "." + Lang.SS_Common_Y, Measurements.WaterSpeed, s => s.RawSample.Adv.Velocity.Y),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_RawVelocity + "." + Lang.SS_Common_Z, Measurements.WaterSpeed, s => s.RawSample.Adv.Velocity.Z),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrectedVelocity + "." + Lang.SS_Common_X, Measurements.WaterSpeed, s => s.RawSample.Adv.Velocity.X * _labAdvViewModel.Configuration.MountingCorrection),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrectedVelocity + "." + Lang.SS_Common_Y, Measurements.WaterSpeed, s => s.RawSample.Adv.Velocity.Y * _labAdvViewModel.Configuration.MountingCorrection),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrectedVelocity + "." + Lang.SS_Common_Z, Measurements.WaterSpeed, s => s.RawSample.Adv.Velocity.Z * _labAdvViewModel.Configuration.MountingCorrection),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrelationScore + "." + Lang.SS_Common_Beam + "1", Measurements.FractionPercent, s => s.RawSample.Adv.CorrelationScore.Beam0),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrelationScore + "." + Lang.SS_Common_Beam + "2", Measurements.FractionPercent, s => s.RawSample.Adv.CorrelationScore.Beam1),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrelationScore + "." + Lang.SS_Common_Beam + "3", Measurements.FractionPercent, s => s.RawSample.Adv.CorrelationScore.Beam2),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_Snr + "." + Lang.SS_Common_Beam + "1", Measurements.Snr, s => s.RawSample.Adv.Snr.Beam0),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_Snr + "." + Lang.SS_Common_Beam + "2", Measurements.Snr, s => s.RawSample.Adv.Snr.Beam1),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_Snr + "." + Lang.SS_Common_Beam + "3", Measurements.Snr, s => s.RawSample.Adv.Snr.Beam2),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_ComputedAmplitude + "." + Lang.SS_Common_Beam + "1", Measurements.Counts, s => LabAdvUtilities.SnrToAmplitude(s.RawSample.Adv.Snr.Beam0, _labAdvViewModel.GetProbeInfo(), 0)),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_ComputedAmplitude + "." + Lang.SS_Common_Beam + "2", Measurements.Counts, s => LabAdvUtilities.SnrToAmplitude(s.RawSample.Adv.Snr.Beam1, _labAdvViewModel.GetProbeInfo(), 1)),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_ComputedAmplitude + "." + Lang.SS_Common_Beam + "3", Measurements.Counts, s => LabAdvUtilities.SnrToAmplitude(s.RawSample.Adv.Snr.Beam2, _labAdvViewModel.GetProbeInfo(), 2)),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_NoiseLevel + "." + Lang.SS_Common_Beam + "1", Measurements.Counts, s => _labAdvViewModel.GetProbeInfo().NominalBeamStatistics[0].NoiseLevel),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_NoiseLevel + "." + Lang.SS_Common_Beam + "2", Measurements.Counts, s => _labAdvViewModel.GetProbeInfo().NominalBeamStatistics[1].NoiseLevel),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_NoiseLevel + "." + Lang.SS_Common_Beam + "3", Measurements.Counts, s => _labAdvViewModel.GetProbeInfo().NumberOfBeams == 2 ? double.NaN : _labAdvViewModel.GetProbeInfo().NominalBeamStatistics[2].NoiseLevel),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_Temperature, Measurements.Temperature, s => s.RawSample.Sensors.Temperature),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_SoundSpeed, Measurements.SoundSpeed, s => s.RawSample.Sensors.SoundSpeed),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_RawPressure, Measurements.Pressure, s => s.RawSample.Sensors.Pressure),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_CorrectedPressure, Measurements.Pressure, s => s.CorrectedPressure),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_Depth, Measurements.Depth, s => s.Depth),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_PressureSensorCalibrationAge + " (" + Lang.SS_Units_TimeSpan_Minutes_Abbreviation + ")", s => s.PressureSensorCalibrationAgeMinutes == int.MaxValue ? "" : s.PressureSensorCalibrationAgeMinutes.ToString(GlobalConstants.CurrentCulture)),
                          new LabAdvDataLoggerField(Lang.SS_Measurements_Voltage, Measurements.Voltage, s => s.RawSample.Sensors.Voltage),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_Accelerometer + "." + Lang.SS_Common_X, s => s.RawSample.Sensors.Accelerometer.X.ToString("R", TalteVan.Globals.GlobalConstants.CurrentCulture)),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_Accelerometer + "." + Lang.SS_Common_Y, s => s.RawSample.Sensors.Accelerometer.Y.ToString("R", TalteVan.Globals.GlobalConstants.CurrentCulture)),
                          new LabAdvDataLoggerField(Lang.PC_LabAdv_Accelerometer + "." + Lang.SS_Common_Z, s => s.RawSample.Sensors.Accelerometer.Z.ToString("R", TalteVan.Globals.GlobalConstants.CurrentCulture)),
                      };
        }

        /// <summary>
        /// Safe to call twice. It closes the current file but leaves _writer set, so later rows for
        /// that file hit the catch in WriteSample until a rollover opens a new file.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            if (_writer != null)
            {
                _writer.Dispose();
            }
        }
    }
}
