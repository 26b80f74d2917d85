using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;

namespace TalteVan.Framework.Calculations
{
	/// <summary>
	/// This class is responsible for "recalculating" a Dash 1.2.6 style stationary
	/// measurement from the river samples of each station.
	/// </summary>
	public class StationaryCalculationsHelper
	{
		#region Public Methods

		/// <summary>
		///     This method performs a recalculation on a given stationary measurement.
		///     The results are stored in the station table items of the given stations.
		/// </summary>
		/// <param name="stationarySetup">The stationary setup to be recalculated.</param>
		/// <param name="stationsInfo">List of stations info</param>
		public static void Recalculate(StationarySetup stationarySetup, List<StationaryCalculationsHelperStationData> stationsInfo)
		{
			// The constructor does all the work, so the new instance is discarded; results live
			// only in each station's StationTableItem.
			new StationaryCalculationsHelper(stationarySetup, stationsInfo);
		}

		#endregion Public Methods

		#region Private Fields

		/// <summary>
		/// _prSample and _prState are passed by ref to the processor, so they stay mutable fields
		/// and not readonly.
		/// </summary>
		private ProcessRiverSample _prSample = new ProcessRiverSample();
		private ProcessRiverState _prState = new ProcessRiverState();

		/// <summary>
		/// The accumulator and station average are shared across all stations and are reset on each
		/// station's first sample, so stations must be processed in order, one at a time.
		/// </summary>
		private readonly RiverAccumulator _accumulator = new RiverAccumulator();
		private readonly RiverMovingDischarge _stationMovingDischarge = new RiverMovingDischarge();
		private readonly RiverProcessor _processor = new RiverProcessor();

		/// <summary>
		/// Passed by ref to PreScreenRiverData for every sample, so the screen state carries over
		/// from one sample to the next.
		/// </summary>
		private RiverProfileScreen _riverProfileScreen = new RiverProfileScreen();

		private readonly StationarySetup _stationarySetup;
		private readonly List<StationaryCalculationsHelperStationData> _stationsInfo;
		private readonly RiverUserSetup _riverUserSetup;
		/// <summary>
		/// Holds the same StationTable instances as _stationsInfo, so results written through
		/// either one are seen by both.
		/// </summary>
		private readonly List<StationTable> _stationSamplesStationTable;

		#endregion Private Fields

		#region Constructor

		public StationaryCalculationsHelper(StationarySetup stationarySetup, List<StationaryCalculationsHelperStationData> stationsInfo)
		{
			_stationarySetup = stationarySetup;
			_stationsInfo = stationsInfo;

			_riverUserSetup = StationarySingleStationCalculationsHelper.GetUserSetupFromStationarySetup(_stationarySetup);
			// This list is captured once here. UpdateStationSamples keeps each station's data
			// object, so this list stays on the tables of _stationsInfo.
			_stationSamplesStationTable = _stationsInfo.Select(si => si.StationTableItem).ToList();

			// Process all samples
			ProcessSamples();
		}

		#endregion Constructor

		/// <summary>
		/// Replaces one station's samples and reprocesses only that station, then recomputes the
		/// section discharge over all active stations.
		/// </summary>
		public void UpdateStationSamples(int stationIndex, IList<RiverSample> stationSamples)
		{
			// Update samples of current station
			// The station's own data object is kept, so the processor, the invalid-sample counts
			// and the caller all use the one StationTable that the caller shows.
			_stationsInfo[stationIndex].UpdateSamples(stationSamples.ToList());

			ProcessSamples(stationIndex);
		}

		#region Private Functions

		/// <summary>
		/// Process station river samples and save results into the station table items
		/// </summary>
		private void ProcessSamples(int singleSampleIndexRecalculate = -1)
		{
			// A negative index means all stations; an index of 0 or more means that one station
			// only, with start and end both set to it.
			var stationIndexStart = singleSampleIndexRecalculate >= 0 ? singleSampleIndexRecalculate : 0;
			var stationIndexEnd = singleSampleIndexRecalculate >= 0 ? singleSampleIndexRecalculate : _stationsInfo.Count - 1;

			// Iterate through stations
			for (var stationIndex = stationIndexStart; stationIndex <= stationIndexEnd; stationIndex++)
			{
				// Get station setup
				var stationInfo = _stationsInfo[stationIndex];
				var stationTableItem = stationInfo.StationTableItem;

				// Go through station samples
				if (!stationInfo.Samples.Any())
				{
					// A station with no samples still goes through processing once, as a first
					// sample, using a blank sample with its own moving record so that the table is
					// filled.
					_prSample.ThisRiverAll = GenerateBlankRiverSample();
					_prSample.ThisMoving = stationTableItem.StationRiverMoving;
					ProcessIndividualSamples(_prSample.ThisRiverAll, _prSample.ThisMoving, stationIndex, true);
				}
				else
				{
					var samples = stationInfo.Samples;
					var firstSample = true;

					foreach (var sample in samples)
					{
						// No data -> skip
						if (double.IsNaN(sample.Adp.CellSize))
						{
							// A NaN cell size marks a sample with no profile data. Such a sample
							// is skipped, and so it can never be the one that resets the
							// accumulator.
							continue;
						}

						_prSample.ThisRiverAll = sample;
						_prSample.ThisMoving = new RiverMovingDischarge();
						// The first-sample flag marks the first sample that is actually processed
						// for this station, so skipped samples do not prevent the reset.
						ProcessIndividualSamples(sample, _prSample.ThisMoving, stationIndex, firstSample);
						firstSample = false;
					}
				}
			}

			// Inactive stations are left out of the section discharge but were still processed
			// above.
			var validStationSamples = _stationSamplesStationTable.Where(st => st.StationSetup.Active).ToList();

			if (_riverUserSetup.StationaryDischargeMethod == StationaryDischargeMethod.MidSection)
			{
				_processor.RecomputeMidSectionDischarge(validStationSamples, _riverUserSetup);
			}
			else
			{
				_processor.RecomputeMeanSectionDischarge(validStationSamples, _riverUserSetup);
			}
		}

		/// <summary>
		/// Recalc a single river sample
		/// </summary>
		/// <param name="thisSample">RiverSample to process</param>
		/// <param name="thisMoving"></param>
		/// <param name="currentStationIndex">Index of current station to be calc</param>
		/// <param name="firstStationSample">Is first sample in the station</param>
		private void ProcessIndividualSamples(RiverSample thisSample, RiverMovingDischarge thisMoving, int currentStationIndex, bool firstStationSample)
		{
			var stationInfo = _stationsInfo[currentStationIndex];

			#region Prepare Sample Data

			_prSample.ThisRiverAll = thisSample;
			_prSample.ThisMoving = thisMoving;
			// Reset runs on the moving record passed in, which for an empty station is the table's
			// own StationRiverMoving.
			_prSample.ThisMoving.Reset();
			_prSample.Accumulator = _accumulator;
			_prSample.AverageMovingStation = _stationMovingDischarge;

			// Reset last data and accumulator
			if (firstStationSample)
			{
				// Clearing the Last* values keeps the processor from comparing this station's
				// first sample against the previous station.
				_prSample.AverageMovingStation.Reset();
				_prSample.Accumulator.Reset();
				_prSample.LastRiverAll = null;
				_prSample.LastMoving = null;
			}

			// Process 1 and the station's step are set again for every sample because the
			// processor takes the state by ref and may change it.
			_prState.Process = 1;
			_prState.Step = (int)stationInfo.StationTableItem.StationSetup.Step;

			// Screening has to run before processing, since the processor reads the screened
			// sample and _riverProfileScreen.
			_riverUserSetup.RiverScreen.PreScreenRiverData(_prSample.ThisRiverAll, ref _riverProfileScreen, -1);

			// Update station average interval for this process
			_riverUserSetup.AvgInterval = (ushort)stationInfo.Station.StationAveragingInterval;		// Updated to whatever user defined for this station

			// Convert extrapolation configuration to extrapolation setup
			var extrapolationSetup = MovingBoatCalculationsHelper.GetExtrapolationSetupFromExtrapolationConfiguration(stationInfo.Station.ExtrapolationConfiguration);

			#endregion Prepare Sample Data

			// This count is read before processing so that a rise can be detected; the processor
			// updates StationInvalidSamples on the table.
			var prevInvalidSamples = stationInfo.StationTableItem.StationSetup.StationInvalidSamples;

			_processor.ProcessStationaryRiverData(
				ref _prState,
				ref _prSample,
				_riverUserSetup,
				_riverProfileScreen,
				extrapolationSetup,
				stationInfo.AdcpSessionInfo?.RiverSystem,
				_stationSamplesStationTable, currentStationIndex, firstStationSample
				);

			// Always use same samples for profile when no invalid samples are detected
			var newInvalidSamples = stationInfo.StationTableItem.StationSetup.StationInvalidSamples;
			// On a first sample the list is restarted, and that sample is added only if the
			// processor flagged no invalid samples.
			if (firstStationSample)
			{
				// First sample always need to be used
				stationInfo.SamplesUsedForProfileAveraging.Clear();
				// On later samples, a sample is added only when the invalid count did not grow
				// during this call. A sample that raised the count is left out of profile
				// averaging.
				if (newInvalidSamples == 0)
				{
					stationInfo.SamplesUsedForProfileAveraging.Add(new KeyValuePair<RiverSample, RiverMovingDischarge>(thisSample, _prSample.ThisMoving));
				}
			}
			else if (prevInvalidSamples == newInvalidSamples)
			{
				// If number of invalid samples is the same, no issue with samples have been compared
				stationInfo.SamplesUsedForProfileAveraging.Add(new KeyValuePair<RiverSample, RiverMovingDischarge>(thisSample, _prSample.ThisMoving));
			}

			// These are saved after processing so that the next sample of the same station can be
			// compared against this one.
			_prSample.LastRiverAll = _prSample.ThisRiverAll;
			_prSample.LastMoving = _prSample.ThisMoving;
		}

		/// <summary>
		/// A placeholder sample with zero cells and NaN measurements. It keeps four empty beams so
		/// that per-beam indexing still finds four entries.
		/// </summary>
		public static RiverSample GenerateBlankRiverSample()
		{
			var fourNaN = new ReadOnlyCollection<double>(new[] { double.NaN, double.NaN, double.NaN, double.NaN });
			return new RiverSample(
				sampleNumber: 1,
				sampleTime: DateTime.UtcNow,
				actualSampleTime: DateTime.UtcNow,
				adp: new AdpData(
					pingCount: 0,
					beamSetId: 0,
					codeLength: 0,
					codeSeparation: 0,
					codeRepetitions: 0,
					blankingDistance: 0,
					pulseLength: double.NaN,
					pulseLag: double.NaN,
					correlationLag: double.NaN,
					cellSize: 0,
					cellStart: 0,
					ambiguityVelocity: double.NaN,
					profileType: ProfileType.Other
				),
				bt: new BtData(
					pingCount: 0,
					goodPingCount: 0,
					beamSetId: 0,
					range: fourNaN,
					velocity: fourNaN,
					velocityStdDev: fourNaN,
					contrast: fourNaN,
					strength: fourNaN,
					recoveredFraction: fourNaN,
					pingType: BtPingType.Other
				),
				gps: new GpsSampleSummary(
					startDeviceTime: TimeSpan.Zero,
					startSatelliteTime: TimeSpan.Zero,
					endDeviceTime: TimeSpan.Zero,
					endSatelliteTime: TimeSpan.Zero,
					startLatitude: double.NaN,
					startLongitude: double.NaN,
					endLatitude: double.NaN,
					endLongitude: double.NaN,
					gsvSatellitesInView: 0,
					rmcMagneticVariation: double.NaN,
					hdtHeading: double.NaN
				),
				gga: new GgaData(
					deviceTime: TimeSpan.Zero,
					satelliteTime: TimeSpan.Zero,
					latitude: double.NaN,
					longitude: double.NaN,
					fixQuality: 0,
					satelliteCount: 0,
					hdop: double.NaN,
					altitude: double.NaN,
					heightOfGeoid: double.NaN,
					differentialDataAge: TimeSpan.Zero,
					differentialStationId: 0
				),
				vtg: new VtgData(
					deviceTime: TimeSpan.Zero,
					tmgTrue: double.NaN,
					tmgMag: double.NaN,
					speed: double.NaN,
					faaMode: 78
				),
				sensors: new SensorData(
					temperature: double.NaN,
					salinity: double.NaN,
					batteryVoltage: double.NaN,
					soundSpeed: double.NaN
				),
				vb: new VbData(
					pingCount: 0,
					goodPingCount: 0,
					beamSetId: 0,
					range: double.NaN,
					rangeStdDev: double.NaN,
					contrast: double.NaN,
					strength: double.NaN
				),
				compass: new CompassData(
					heading: double.NaN,
					pitch: double.NaN,
					roll: double.NaN,
					headingStdDev: double.NaN,
					pitchStdDev: double.NaN,
					rollStdDev: double.NaN,
					magneticError: double.NaN,
					temperature: double.NaN,
					accelerometer: XyzData.UndefinedValue,
					magnetometer: XyzData.UndefinedValue,
					magneticFlux: 0
				),
				systemStatus: new SystemStatusData(0, 0, 0),
				profileBeams: new ReadOnlyCollection<AdpProfileResolution.Adp.AdpProfileBeam>(Enumerable.Range(0, 4).Select(ix => new AdpProfileResolution.Adp.AdpProfileBeam(
					cellSnr: new ReadOnlyCollection<double>(new double[0]),
					cellVelocity: new ReadOnlyCollection<double>(new double[0]),
					cellVelocityStdDev: new ReadOnlyCollection<double>(new double[0]),
					cellVelocityExpectedStdDev: new ReadOnlyCollection<double>(new double[0]),
					cellCorrelationScore: new ReadOnlyCollection<double>(new double[0]))
				).ToArray()),
				gpsRecords: new ReadOnlyCollection<GpsCombinedDataRecord>(new GpsCombinedDataRecord[0]),
				rawGpsData: null);
		}

		#endregion Private Functions
	}
}
