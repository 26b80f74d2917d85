/*
 * Appends collected samples to a JSON log file as records, writing the instrument's raw session
 * configuration before the first sample and again whenever a sample carries a different session
 * info object. The log writer is opened in the constructor and closed by Dispose, after which
 * WriteSample throws; DisposeAndDiscardFiles also removes the output file.
 */
using System;
using TalteVan.Framework.HardwareDriver.Connection;
using System.Collections.Generic;
using System.Globalization;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Globals;
using TalteVan.Globals.Persistence.JsonLog;

namespace TalteVan.Framework.HardwareDriver.Data
{
    /// <summary>
    /// Used to stream collected data to a JSON log file.
    /// </summary>
    public class AdcpJsonLogDataWriter : IDisposable
    {
        #region Fields

        private JsonLogWriter _jsonLogWriter;

        /// <summary>
        /// Session info last written to the log, compared by reference so a new configuration
        /// record is written only when a sample refers to another instance.
        /// </summary>
        private AdcpSessionInfo _adcpSessionInfo;

        private bool _isDisposed;

        #endregion

        #region Properties

        public DateTime StartTime { get; }

        public string OutputPath { get; }

        public int SampleCount { get; private set; }

        #endregion

        #region Construction and Disposal

        public AdcpJsonLogDataWriter(string outputPath)
        {
            OutputPath = outputPath;

            // If opening the log writer fails, Dispose marks the instance disposed before the
            // exception is rethrown.
            try
            {
                StartTime = DateTime.UtcNow;

                _jsonLogWriter = new JsonLogWriter(OutputPath);
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        #endregion

        #region Methods

        public void WriteSample(SampleDetails sample)
        {
            if (_isDisposed)
            {
                throw new InvalidOperationException("Disposed");
            }

            if (!ReferenceEquals(_adcpSessionInfo, sample.SessionInfo))
            {
                _adcpSessionInfo = sample.SessionInfo;

                _jsonLogWriter.Write(new JsonLogRecord("InstrumentRawSessionConfiguration", _adcpSessionInfo.RawData.ToCompactString()));
            }

            var riverSample = sample.RiverSample;

            _jsonLogWriter?.Write(new JsonLogRecord("RiverSample", riverSample.SampleNumber.ToString(NumberFormatInfo.InvariantInfo), riverSample.SampleTime, riverSample.Serialize().ToCompactString()));

            // Counts samples only; session configuration records are not included.
            SampleCount++;
        }

        public void WriteSamples(IEnumerable<SampleDetails> samples)
        {
            foreach (var sample in samples)
            {
                WriteSample(sample);
            }
        }

        public void DisposeAndDiscardFiles()
        {
            // Disposing first closes the log writer before the output file is deleted.
            Dispose();

            PortableIO.DeleteFileIfPresent(OutputPath, true);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            // Set before the writer is released so that repeated Dispose calls return at once.
            _isDisposed = true;

            if (_jsonLogWriter != null)
            {
                _jsonLogWriter.Dispose();
                _jsonLogWriter = null;
            }
        }

        #endregion
    }
}
