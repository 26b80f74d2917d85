/*
 * Bundles one reading of a device's state into a read-only object: running flags, battery voltage,
 * free memory figures, board version, new files and configuration. Building it also writes a
 * freshly computed estimated battery life string back into the supplied configuration, so that
 * configuration object is changed as a side effect. The two static helpers wrap library
 * calculations. One stores a formatted battery life in a configuration, and the other forwards
 * recorder life inputs to the IqFlow wrapper.
 */
using System.Collections.Generic;
using IqFlowLib;
using Talrarel.Framework;

namespace Talrarel.BusinessLogic.Devices
{
    public class DeviceInfoSnapshot
    {
        #region Private fields

        private readonly bool _isRunning;
        private readonly bool _isIndexing;
        private readonly bool _isRecalculating;
        private readonly bool _isRecorderErrorDetected;
        private readonly double _batteryVoltage;
        private readonly double _freeMemoryMegabytes;
        private readonly double _freeMemoryPercent;
        private readonly double _freeMemoryDays;
        private readonly IList<DeviceFileInfo> _newFiles;
        private readonly DeviceConfiguration _deviceConfiguration;

        #endregion

        #region Constructor

        public DeviceInfoSnapshot(bool isRunning, bool isRecalculating, bool isRecorderErrorDetected, double batteryVoltage, double freeMemoryMegabytes, double freeMemoryPercent, double freeMemoryDays, InstrumentBoardVersion instrumentBoardVersion, IList<DeviceFileInfo> newFiles, DeviceConfiguration deviceConfiguration)
        {
            _isRunning = isRunning;
            _isRecalculating = isRecalculating;
            _isRecorderErrorDetected = isRecorderErrorDetected;
            _batteryVoltage = batteryVoltage;
            _freeMemoryMegabytes = freeMemoryMegabytes;
            _freeMemoryPercent = freeMemoryPercent;
            _freeMemoryDays = freeMemoryDays;
            InstrumentBoardVersion = instrumentBoardVersion;
            _newFiles = newFiles;
            _deviceConfiguration = deviceConfiguration;
            // Indexing state is not a constructor argument; it is copied from the configuration,
            // so the configuration must not be null.
            _isIndexing = _deviceConfiguration.IsIndexing;

            // Runs after every field is set and overwrites EstimatedBatteryLife on the caller's
            // configuration instance, so any other holder of that same object sees the new value.
            ReCalculateEstimatedBatteryLifeInDays(_deviceConfiguration);
        }

        #endregion

        #region Properties

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public bool IsIndexing
        {
            get { return _isIndexing; }
        }

        public bool IsRecorderErrorDetected
        {
            get { return _isRecorderErrorDetected; }
        }

        public InstrumentBoardVersion InstrumentBoardVersion { get; private set; }

        public bool IsRecalculating
        {
            get { return _isRecalculating; }
        }

        public double BatteryVoltage
        {
            get { return _batteryVoltage; }
        }

        public double FreeMemoryMegabytes
        {
            get { return _freeMemoryMegabytes; }
        }

        public double FreeMemoryPercent
        {
            get { return _freeMemoryPercent; }
        }

        public double FreeMemoryDays
        {
            get { return _freeMemoryDays; }
        }

        public IList<DeviceFileInfo> NewFiles
        {
            get { return _newFiles; }
        }

        public DeviceConfiguration DeviceConfiguration
        {
            get { return _deviceConfiguration; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Computes days from sample duration and interval, battery voltage and capacity, IQ box
        /// options and real-time output type. It stores the result as N0 text: rounded to a whole
        /// number with group separators in the current culture, e.g. 1234.6 becomes "1,235" under
        /// an English culture.
        /// </summary>
        public static void ReCalculateEstimatedBatteryLifeInDays(DeviceConfiguration deviceConfiguration)
        {
            // Format battery life
            deviceConfiguration.EstimatedBatteryLife = EstimatedBatteryLifeInDays.CalculateEstimatedBatteryLifeInDays(deviceConfiguration.SampleDuration, deviceConfiguration.SampleInterval, deviceConfiguration.BatteryVoltage, deviceConfiguration.BatteryCapacity, deviceConfiguration.IsIqBoxPresent, deviceConfiguration.IsIqBoxHas4To20, deviceConfiguration.RealTimeOutputType).ToString("N0");
        }

        public static double GetRecorderLifeDays(double freeSpaceMb, double flowSampleInterval, double flowSampleDuration, double flowSubsampleInterval, double recordSubSampleProfiles, bool enableIqElite)
        {
            // The sample duration is cast to ushort before the call, dropping any fraction; for
            // example, 30.7 becomes 30.
            return IqFlowCodeWrapper.GetRecorderLifeDays(freeSpaceMb, flowSampleInterval, (ushort)flowSampleDuration, flowSubsampleInterval, recordSubSampleProfiles, enableIqElite);
        }
        
        #endregion
    }
}
