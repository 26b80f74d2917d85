/*
 * Logs battery voltage to a timestamped CSV file on a background thread while the probe runs in
 * data-collection mode. Once a second, the thread adds queued samples to a running count, builds a
 * line with time, total samples and battery millivolts, buffers it for batched appending and
 * publishes it as InfoMessage. Dispose only sets a flag that ends the loop. The finally block
 * turns the probe off, stops fast battery updates and flushes any buffered lines.
 */
using System;
using System.Globalization;
using System.Threading;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Globals;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.Views.Utilities.SystemMaintenance.BatteryLogger
{
    public class BatteryLoggerViewModel : ModelBase, IDisposable
    {
        private string _infoMessage;

        private bool _isDisposed;

	    public string InfoMessage
	    {
	        get
	        {
	            return _infoMessage;
	        }
	        private set
	        {
	            SetProperty(ref _infoMessage, value, "InfoMessage");
	        }
	    }

	    public BatteryLoggerViewModel()
	    {
            // As a background thread, it does not keep the process alive on exit.
            new Thread(() =>
	        {
	            // In test mode, the thread returns before any file is created or hardware is
	            // touched.
	            if (UITesting.IsInTestMode)
	                return;

	            // The file name uses local time with invariant formatting, for example
	            // BAT_20240131_154500.csv, so names do not depend on culture.
	            var logFileName = GlobalUtilities.PathCombine(GlobalPaths.RootDataFolder, "DataFiles", "Batteries", $"BAT_{UIUtilities.UtcToLocalTime(DateTime.UtcNow).ToString("yyyyMMdd_HHmmss", DateTimeFormatInfo.InvariantInfo)}.csv");
	            GlobalUtilities.CreateFolderForFileIfNeeded(logFileName);
	            GlobalUtilities.FileWriteAllText(logFileName, "time,samples,battery\r\n");
	            
	            var logText = "";

	            try
	            {
	                var samples = 0;
	                // The loop ends only when Dispose sets _isDisposed, which can take up to the
	                // one-second sleep plus the current iteration.
	                while (!_isDisposed)
	                {
	                    // Probe settings, data-collection mode and fast battery updates are
	                    // reapplied on every pass, not only once.
	                    AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);

                        AppContext.ProbeCommunicator.Mode = ProbeOperationMode.DataCollection;

	                    AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelFastUpdate = true;

	                    Thread.Sleep(1000);

	                    // The sample count is cumulative since the logger started, not a
	                    // per-second figure.
	                    samples += AppContext.ProbeCommunicator.GetQueuedDataCollectionData().Length;

	                    var infoText = $"{UIUtilities.UtcToLocalTime(DateTime.UtcNow).ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo)},{samples.ToString(NumberFormatInfo.InvariantInfo)},{AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelMillivolts.ToString(NumberFormatInfo.InvariantInfo)}";

	                    logText += $"{infoText}\r\n";
	                    //Log battery in a batch every 60 seconds
	                    if (logText.Length >= 60 * infoText.Length)
	                    {
	                        GlobalUtilities.FileAppendAllText(logFileName, logText);
	                        logText = "";
	                    }

	                    // InfoMessage is set through AppContext.SafeInvoke rather than directly
	                    // from this worker thread.
	                    AppContext.SafeInvoke(() =>
	                    {
	                        InfoMessage = infoText;
	                    });
	                }
	            }
	            finally
	            {
	                // Runs even when the loop throws, so the probe is switched off, fast battery
	                // updates stop and the remaining buffered lines are written.
	                AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Off;
                    AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelFastUpdate = false;
                    if (logText.Length > 0)
                        GlobalUtilities.FileAppendAllText(logFileName, logText);
                }
	        })
	        {IsBackground = true}.Start();
	    }

	    /// <summary>
	    /// Only sets the flag; the worker thread does the cleanup itself when it next checks the
	    /// flag.
	    /// </summary>
	    public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
        }
    }
}
