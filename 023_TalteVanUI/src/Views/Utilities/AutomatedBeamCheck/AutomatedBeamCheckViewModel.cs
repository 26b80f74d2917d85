/*
 * View model for an automated beam check: a background thread waits for Start, then repeatedly
 * switches the probe to diagnostics mode, drains queued samples and appends each one as a row to
 * five charts and to CollectedData. It stops after enough samples or after Dispose, switching the
 * probe off as it exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.UI.Views.Utilities.AutomatedBeamCheck
{
	public class AutomatedBeamCheckViewModel : ModelBase, IDisposable
	{
		/// <summary>
		/// The loop ends after a batch that brings CollectedData past this count, so at least 21
		/// samples are kept; it is also each chart's window of most recent rows.
		/// </summary>
		public const int NumberOfSamplesToCollect = 20;

		bool _started;
		bool _isDisposed;

		public AutomatedBeamCheckViewModel()
		{
			CollectedData = new List<DiagnosticsSample>();

			// A NaN minimum range leaves the noise and peak position axes fitted to the data
			// alone; the other charts get a minimum span of 3 native units.
			NoiseLevel = new SimpleChartDisplayInfo(Lang.HH_AutomatedBeamCheck_NoiseLevel, Measurements.Counts, double.NaN, NumberOfSamplesToCollect, UIConstants.BeamLabels);
			Snrs       = new SimpleChartDisplayInfo(Lang.HH_AutomatedBeamCheck_Snr, Measurements.Snr, 3, NumberOfSamplesToCollect, UIConstants.BeamLabels);
			PeakLevel     = new SimpleChartDisplayInfo(Lang.HH_AutomatedBeamCheck_PeakLevel, Measurements.Snr, 3, NumberOfSamplesToCollect, UIConstants.BeamLabels);
			PeakPosition  = new SimpleChartDisplayInfo(Lang.HH_AutomatedBeamCheck_PeakPosition, Measurements.Distance, double.NaN, NumberOfSamplesToCollect, UIConstants.BeamLabels);
			Temperature = new SimpleChartDisplayInfo(Lang.HH_DataCollection_PointMeasurement_Temperature, Measurements.Temperature, 3, NumberOfSamplesToCollect);

			new Thread(delegate()
				{
					if (UITesting.IsInTestMode)
						return;

					try {
						while (!_isDisposed)
						{
							if (!_started)
							{ // Wait for "start" button to be pressed.
								Thread.Sleep(100);
								continue;
							}

							// Settings and diagnostics mode are re-sent on every pass, then 250 ms
							// is allowed for samples to queue.
							AppContext.ProbeCommunicator.SetSettingsToDataCollectionConfigurationOrDefaultsIfNull(AppContext.DataCollectionModel.DataFile);
							AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Diagnostics;
							Thread.Sleep(250);
							var diagnosticsSamples = AppContext.ProbeCommunicator.GetQueuedDiagnosticsData();
							if (diagnosticsSamples.Any())
							{
								// Probe info is fetched once; while it is unavailable, the batch
								// is not charted and the loop tries again.
								if (ProbeInfo == null)
								{
									ProbeInfo probeInfo = AppContext.ProbeCommunicator.GetProbeInfo();
									if (probeInfo == null)
										continue;

									AppContext.SafeInvoke(delegate { ProbeInfo = probeInfo; });
								}

								var done = false;

								AppContext.SafeInvoke(delegate
									{
										foreach (var d in diagnosticsSamples)
										{
											NoiseLevel.Data.Append(Measurements.Counts.MultiConvertToDisplayUnit(d.Beams.Select(b => b.Statistics.NoiseLevel).ToArray()));
											Snrs.Data.Append(Measurements.Snr.MultiConvertToDisplayUnit(d.Adv.Snr.Beam0, d.Adv.Snr.Beam1, d.Adv.Snr.Beam2));
											PeakLevel.Data.Append(Measurements.Snr.MultiConvertToDisplayUnit(d.Beams.Select(b => b.Statistics.PeakLevel).ToArray()));
											PeakPosition.Data.Append(Measurements.Distance.MultiConvertToDisplayUnit(d.Beams.Select(b => b.Statistics.PeakPosition).ToArray()));
											Temperature.Data.Append(Measurements.Temperature.MultiConvertToDisplayUnit(d.Sensors.Temperature));
											CollectedData.Add(d);

											NotifyPropertyChanged("CollectedData");

											// Recomputed for each sample, so the batch's last
											// sample decides, and the rest of a batch is still
											// appended after the threshold.
											done = CollectedData.Count > NumberOfSamplesToCollect;

										}
									});

								if (done)
									break;
							}
						}
					}
					finally 
					{
						// Reached on break, disposal or an exception; the test-mode return exits
						// before the try and never touches the probe.
						AppContext.ProbeCommunicator.Mode = ProbeOperationMode.Off;
					}
				})
				{ IsBackground = true }.Start();
		}

		public bool Started
		{
			get { return _started; }
			private set { SetProperty(ref _started, value); }
		}

		public ProbeInfo ProbeInfo { get; private set; }

		public List<DiagnosticsSample> CollectedData { get; private set; }

		public SimpleChartDisplayInfo NoiseLevel { get; private set; }

		public SimpleChartDisplayInfo Snrs { get; private set; }

		public SimpleChartDisplayInfo PeakLevel { get; private set; }

		public SimpleChartDisplayInfo PeakPosition { get; private set; }

		public SimpleChartDisplayInfo Temperature { get; private set; }

		public void Start()
		{
			Started = true;
		}

		/// <summary>
		/// Only raises the flag; the worker notices it on its next loop check, after the current
		/// sleep or collection pass.
		/// </summary>
		public void Dispose()
		{
			if (_isDisposed)
				return;

			_isDisposed = true;
		}
	}
}
