/*
 * Keeps a growing list of river samples and runs each one through RiverProcessor in index order.
 * Each step carries over state from the sample before it: the last raw sample, the last result,
 * the last GPS times and positions, the edge averages and the edge accumulators. After samples are
 * added, or after the setup changes and everything is replayed, a new AdcpMeasurementSummary is
 * built from the newest sample's accumulated results, together with bank distances, gauge heights
 * and an optional moving-bed corrected total. Samples are only appended. Any setup change resets
 * the carried state and reprocesses all samples from the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;

namespace TalteVan.Framework.Calculations
{
	public class MovingBoatCalculationsHelper
	{
		/// <summary>
		/// Passed unchanged to RiverProcessor for every sample.
		/// </summary>
		public RiverSystem RiverSystem { get; }

		/// <summary>
		/// Kept for UpdateSummary, which reads bank distances, gauge heights, track reference and
		/// moving-bed correction settings from it rather than from the converted setups.
		/// </summary>
		private TransectSetup _transectSetup;

		/// <summary>
		/// Replaced by a new object on every UpdateSummary call, and first set by the constructor,
		/// so it is non-null afterwards. Its MaxDepth is carried into the next summary when a
		/// single sample is added.
		/// </summary>
		public AdcpMeasurementSummary TransectSummary { get; private set; }

		/// <summary>
		/// Samples in arrival order. The index is also the processing order, and each result
		/// depends on the sample before it, so entries are appended and never reordered.
		/// </summary>
		private readonly List<RiverData> _data = new List<RiverData>();

		/// <summary>
		/// Handed to every sample as AverageMovingStart and AverageMovingEnd. They build up over
		/// the whole run and are cleared only by ReprocessAllSamples.
		/// </summary>
		private readonly RiverMovingDischarge _sampleStartEdge = new RiverMovingDischarge();
		private readonly RiverMovingDischarge _sampleEndEdge = new RiverMovingDischarge();
		/// <summary>
		/// The start-edge and end-edge accumulators keep their totals across all samples of their
		/// step. The shared one serves every other step and is cleared before each such sample.
		/// </summary>
		private readonly RiverAccumulator _accumulatorStartEdge = new RiverAccumulator();
		private readonly RiverAccumulator _accumulatorEndEdge = new RiverAccumulator();
		private readonly RiverAccumulator _accumulatorShared = new RiverAccumulator();

		/// <summary>
		/// Not readonly because it and _prState are passed by ref to the processor. It carries the
		/// previous sample's raw data, result and GPS values from one ProcessIndividualSample call
		/// to the next.
		/// </summary>
		private ProcessRiverSample _prSample = new ProcessRiverSample();
		private ProcessRiverState _prState = new ProcessRiverState();
		/// <summary>
		/// Replaced in UpdateTransectSetup, so these initial empty objects are overwritten in the
		/// constructor before any sample is processed.
		/// </summary>
		private RiverUserSetup _riverUserSetup = new RiverUserSetup();
		private RiverExtrapolationSetup _riverExtrapolationSetup = new RiverExtrapolationSetup();
		/// <summary>
		/// Refilled by PreScreenRiverData just before each sample is processed.
		/// </summary>
		private RiverProfileScreen _riverProfileScreen = new RiverProfileScreen();


		private readonly RiverProcessor _processor = new RiverProcessor();

		/// <summary>
		/// RiverSystem is set first because UpdateTransectSetup runs a reprocess. With no samples
		/// yet, that only builds a summary with NaN discharges and zero measurement time.
		/// </summary>
		public MovingBoatCalculationsHelper(TransectSetup transectSetup, RiverSystem riverSystem) {
			RiverSystem = riverSystem;
			UpdateTransectSetup(transectSetup);
		}

		/// <summary>
		/// Processes only the new entries, starting at the count before the append, so earlier
		/// results and accumulators stay as they were. An empty batch still rebuilds the summary.
		/// </summary>
		public void AddSamples(IEnumerable<RiverData> riverDataItems) {
			int index0 = _data.Count;
			_data.AddRange(riverDataItems);

			for (int i = index0; i < _data.Count; ++i) {
				ProcessIndividualSample(i);
			}

			// The summary is built once after the whole batch, from the last sample only, since
			// the discharge figures it reads are already accumulated up to that sample. The maximum
			// depth is taken over all samples so every sample of the batch is included.
			UpdateSummary(_data.Count - 1, true);
		}

		/// <summary>
		/// Rebuilds the summary incrementally: max depth is the larger of the previous summary's
		/// MaxDepth and this sample's depth. Returns the same object, whose RiverMoving now holds
		/// the results.
		/// </summary>
		public RiverData AddSample(RiverData riverData) {
			_data.Add(riverData);

			ProcessIndividualSample(_data.Count - 1);
			UpdateSummary(_data.Count - 1, false);

			return riverData;
		}

		/// <summary>
		/// Accumulated results depend on every setup value, so a new setup converts both setups
		/// again and replays all samples from the start.
		/// </summary>
		public void UpdateTransectSetup(TransectSetup transectSetup) {
			_transectSetup = transectSetup;
			_riverUserSetup = GetUserSetupFromTransectSetup(transectSetup);
			_riverExtrapolationSetup = GetExtrapolationSetupFromExtrapolationConfiguration(transectSetup.ExtrapolationConfiguration);
			ReprocessAllSamples();
		}

		/// <summary>
		/// Bank 1 is always the left bank and bank 2 the right bank. VelocityReference and
		/// TrackReference both come from the configured TrackReference. ScreeningDistance is scaled
		/// by 1000 and truncated to ushort, so 0.25 becomes 250. UpdateSummary also calls this to
		/// get a fresh setup for the moving-bed correction.
		/// </summary>
		public static RiverUserSetup GetUserSetupFromTransectSetup(TransectSetup transectSetup) {
			return new RiverUserSetup {
				AvgInterval = 1000,
				CoordinateSystem = transectSetup.SystemConfiguration.CoordinateSystem.ToCalculationsType(),
				VelocityReference = transectSetup.SystemConfiguration.TrackReference.ToCalculationsType(),
				TrackReference = transectSetup.SystemConfiguration.TrackReference.ToCalculationsType(),
				DepthReference = transectSetup.SystemConfiguration.DepthReference.ToCalculationsType(),
				SensorDepth = transectSetup.SystemConfiguration.TransducerDepth,
				MagneticDeclinationInDeg = transectSetup.SystemConfiguration.MagneticDeclination,
				GpsOffsetX = transectSetup.SystemConfiguration.GpsOffsetX,
				GpsOffsetY = transectSetup.SystemConfiguration.GpsOffsetY,

				DistanceToBank1 = transectSetup.EdgeConfiguration[EdgeType.LeftBank].DistanceToBank,
				UserEdgeCoefficient1 = transectSetup.EdgeConfiguration[EdgeType.LeftBank].UserEdgeCoefficient,
				EstimatedQ1 = transectSetup.EdgeConfiguration[EdgeType.LeftBank].EstimatedFlow,
				Method1 = transectSetup.EdgeConfiguration[EdgeType.LeftBank].EdgeMethod.ToCalculationsType(),
				EdgeProfiles1 = (byte)transectSetup.EdgeConfiguration[EdgeType.LeftBank].NumberOfEdgeProfiles,
				ShowEdgeDialog1 = transectSetup.EdgeConfiguration[EdgeType.LeftBank].ShowEdgeDialog,

				DistanceToBank2 = transectSetup.EdgeConfiguration[EdgeType.RightBank].DistanceToBank,
				UserEdgeCoefficient2 = transectSetup.EdgeConfiguration[EdgeType.RightBank].UserEdgeCoefficient,
				EstimatedQ2 = transectSetup.EdgeConfiguration[EdgeType.RightBank].EstimatedFlow,
				Method2 = transectSetup.EdgeConfiguration[EdgeType.RightBank].EdgeMethod.ToCalculationsType(),
				EdgeProfiles2 = (byte)transectSetup.EdgeConfiguration[EdgeType.RightBank].NumberOfEdgeProfiles,
				ShowEdgeDialog2 = transectSetup.EdgeConfiguration[EdgeType.RightBank].ShowEdgeDialog,

				StartEdge = transectSetup.EdgeConfiguration.StartEdge.ToCalculationsType(),

				ScreeningDistanceInMm = (ushort)(transectSetup.SystemConfiguration.ScreeningDistance * 1000),

				UseCompositeTracks = transectSetup.CalculationThresholds.UseCompositeTracks,
				Salinity = transectSetup.SystemConfiguration.Salinity,
				TemperatureOverride = transectSetup.SystemConfiguration.TemperatureOverride,
				SoundSpeedOverride = transectSetup.SystemConfiguration.SoundSpeedOverride,
				HdtHeadingCorrection = transectSetup.SystemConfiguration.GpsCompassHeadingAlignment,
				InternalCompassHeadingCorrection = transectSetup.SystemConfiguration.InternalCompassHeadingCorrection,
				HeadingSource = transectSetup.SystemConfiguration.HeadingSource.ToCalculationsType(),

				RiverScreen = new RiverScreen(transectSetup.CalculationThresholds.EnableCellScreening,
					(float)transectSetup.CalculationThresholds.MinBeamSnr,
					transectSetup.CalculationThresholds.MaxErrorVelocity,
					transectSetup.CalculationThresholds.MinCorrelationScore)
			};
		}

		/// <summary>
		/// Copies top, bottom and discard settings. Each ProfileFraction is multiplied by 100, so a
		/// fraction of 0.2 becomes 20 percent.
		/// </summary>
		public static RiverExtrapolationSetup GetExtrapolationSetupFromExtrapolationConfiguration(ExtrapolationConfiguration extrapolationConfiguration) {
			return new RiverExtrapolationSetup {
				FitTypeTop = extrapolationConfiguration.TopExtrapolation.Method.ToExtrapolationType(),
				EntireProfileTop = extrapolationConfiguration.TopExtrapolation.ProfilePart.ProfilePartType.ToProfileRangeType(),
				PercentageTop = extrapolationConfiguration.TopExtrapolation.ProfilePart.ProfileFraction * 100,
				ExponentTop = extrapolationConfiguration.TopExtrapolation.Coefficient,
				CellsTop = extrapolationConfiguration.TopExtrapolation.ProfilePart.NumberOfCells,

				FitTypeBottom = extrapolationConfiguration.BottomExtrapolation.Method.ToExtrapolationType(),
				EntireProfileBottom = extrapolationConfiguration.BottomExtrapolation.ProfilePart.ProfilePartType.ToProfileRangeType(),
				PercentageBottom = extrapolationConfiguration.BottomExtrapolation.ProfilePart.ProfileFraction * 100,
				ExponentBottom = extrapolationConfiguration.BottomExtrapolation.Coefficient,
				CellsBottom = extrapolationConfiguration.BottomExtrapolation.ProfilePart.NumberOfCells,
				
				DiscardType = extrapolationConfiguration.BottomDiscard.ProfilePartType.ToDiscardCellType(),
				DiscardCells = extrapolationConfiguration.BottomDiscard.NumberOfCells,
				DiscardPercent = extrapolationConfiguration.BottomDiscard.ProfileFraction * 100,
			};
		}

		/// <summary>
		/// Returns carried state to its starting point before replaying. Both edge averages and
		/// edge accumulators are cleared, the previous raw sample and result become null so the
		/// first sample has no predecessor, and the state goes back to idle. The summary is then
		/// rebuilt with max depth taken over every sample.
		/// </summary>
		public void ReprocessAllSamples() {
			_sampleStartEdge.Reset();
			_sampleEndEdge.Reset();
			_accumulatorStartEdge.Reset();
			_accumulatorEndEdge.Reset();
			_prSample.LastRiverAll = null;
			_prSample.LastMoving = null;

			_prState.Init();

			// Must run in index order, since each call uses the previous sample's values left in
			// _prSample and _prState.
			for (int i = 0; i < _data.Count; ++i) {
				ProcessIndividualSample(i);
			}

			UpdateSummary(_data.Count - 1, true);
		}

		/// <summary>
		/// Runs one sample through pre-screening and RiverProcessor, then makes it the previous
		/// sample for the next call.
		/// </summary>
		private void ProcessIndividualSample(int sampleIndex) {
			RiverData data = _data[sampleIndex];

			// Clears the sample's earlier results so reprocessing starts from nothing instead of
			// adding to them.
			data.RiverMoving.Reset();

			// Fills _riverProfileScreen from the raw sample using the current screen thresholds
			// and the disabled beam.
			_riverUserSetup.RiverScreen.PreScreenRiverData(data.RawDataSample, ref _riverProfileScreen, data.DisabledBeamIndex);

			_prState.Process = (int)ProcessRiverState.DischargeProcessType.DischargeMovingBoat;
			_prState.Step = (int)data.StepType;

			_prSample.ThisRiverAll = data.RawDataSample;
			_prSample.ThisMoving = data.RiverMoving;
			// A new GPS object for each sample. Only its times and positions survive, copied into
			// LastRiverGps below.
			_prSample.ThisRiverGps = new RiverGps();

			_prSample.AverageMovingStart = _sampleStartEdge;
			_prSample.AverageMovingEnd = _sampleEndEdge;
			// Edge steps use their own persistent accumulator. Any other step uses the shared one,
			// reset first so it starts from zero for this sample alone.
			if (_prState.Step == (int)ProcessRiverState.MovingBoatStepType.MovingBoatStartEdge) {
				_prSample.Accumulator = _accumulatorStartEdge;
			} else if (_prState.Step == (int)ProcessRiverState.MovingBoatStepType.MovingBoatEndEdge) {
				_prSample.Accumulator = _accumulatorEndEdge;
			} else {
				_prSample.Accumulator = _accumulatorShared;
				_prSample.Accumulator.Reset();
			}

			_processor.ProcessRiverData(ref _prState, ref _prSample, _riverUserSetup, _riverProfileScreen, _riverExtrapolationSetup, RiverSystem, data.UseBottomTrack, data.DisabledBeamIndex);

			// The raw data and result are kept by reference as the previous ones. The GPS fields
			// are instead copied value by value into the existing LastRiverGps object.
			_prSample.LastRiverAll = _prSample.ThisRiverAll;
			_prSample.LastMoving = _prSample.ThisMoving;
			_prState.PreviousStep = _prState.Step;
			_prSample.LastRiverGps.StartSatelliteTime = _prSample.ThisRiverGps.StartSatelliteTime;
			_prSample.LastRiverGps.EndSatelliteTime = _prSample.ThisRiverGps.EndSatelliteTime;
			_prSample.LastRiverGps.StartLatitude = _prSample.ThisRiverGps.StartLatitude;
			_prSample.LastRiverGps.EndLatitude = _prSample.ThisRiverGps.EndLatitude;
			_prSample.LastRiverGps.StartLongitude = _prSample.ThisRiverGps.StartLongitude;
			_prSample.LastRiverGps.EndLongitude = _prSample.ThisRiverGps.EndLongitude;
		}

		/// <summary>
		/// sampleIndex is -1 when there are no samples. With reprocessAllSamples, max depth is
		/// recomputed over all samples up to sampleIndex instead of being combined with the
		/// previous summary.
		/// </summary>
		private void UpdateSummary(int sampleIndex, bool reprocessAllSamples) {
			var firstSampleTime = _data.FirstOrDefault()?.RawDataSample.SampleTime ?? FrameworkConstants.MinSensibleDate;
			var processedSample = sampleIndex < 0 ? null : _data[sampleIndex];
			var lastSampleTime = processedSample?.RawDataSample.SampleTime ?? FrameworkConstants.MinSensibleDate;
			// Counts both end samples, so samples 59 s apart give 60 s. It is zero when either
			// time is missing, as with no samples.
			var measurementTime = firstSampleTime == FrameworkConstants.MinSensibleDate || lastSampleTime == FrameworkConstants.MinSensibleDate ? TimeSpan.Zero : lastSampleTime - firstSampleTime + TimeSpan.FromSeconds(1);

			//discharge
			var accumulatedDischargeTotal = processedSample?.RiverMoving.PResult.AccumulatedDischarge.TotalInCms ?? double.NaN;
			// Each of these is NaN when there is no processed sample.
			var accumulatedDischargeMid = processedSample?.RiverMoving.PResult.AccumulatedDischarge.MidInCms ?? double.NaN;
			var accumulatedDischargeArea = processedSample?.RiverMoving.PResult.AccumulatedDischarge.AreaInM3 ?? double.NaN;
			var distanceTravelled = processedSample?.RiverMoving.PResult.SpatialTrack.EndDistanceTravelledInM ?? double.NaN;
			var transectMaxWidth = processedSample?.RiverMoving.PResult.SpatialTrack.DmgInM ?? double.NaN;
			// Adds both bank distances to the track's DmgInM, e.g. 40 + 2 + 3 = 45 m.
			var totalWidth = transectMaxWidth + _transectSetup.EdgeConfiguration.LeftBank.DistanceToBank + _transectSetup.EdgeConfiguration.RightBank.DistanceToBank;
			var lastSampleWaterDepth = processedSample?.RiverMoving.PResult.WaterDepthInM;
			var lastSummaryMaxDepth = TransectSummary?.MaxDepth ?? double.NaN;

			// With no earlier max depth (the first summary), it is taken over the samples before
			// this one and then combined with this sample's depth below.
			if (double.IsNaN(lastSummaryMaxDepth) && sampleIndex > 0) {
				lastSummaryMaxDepth = _data.Take(sampleIndex).Max(rd => rd.RiverMoving.PResult.WaterDepthInM);
			}
			var maxDepth = lastSampleWaterDepth.HasValue ? (double.IsNaN(lastSummaryMaxDepth) ? lastSampleWaterDepth.Value : Math.Max(lastSampleWaterDepth.Value, lastSummaryMaxDepth)) : lastSummaryMaxDepth;

			// A full recompute replaces the incremental value, since reprocessed samples can have
			// new depths. At index 0 the incremental value is kept.
			if (reprocessAllSamples && sampleIndex > 0) {
				maxDepth = _data.Take(sampleIndex + 1).Max(rd => rd.RiverMoving.PResult.WaterDepthInM);
			}

			// Accumulated area over total width, e.g. 90 / 45 = 2.
			var averageWidth = accumulatedDischargeArea / totalWidth;
			// Total discharge over area, e.g. 180 / 90 = 2. NaN when the area is zero.
			var averageSpeed = (processedSample != null && Math.Abs(accumulatedDischargeArea) > 0) ? accumulatedDischargeTotal / accumulatedDischargeArea : double.NaN;
			// Distance travelled per second of measurement time. NaN when that time is zero.
			var averageVe = measurementTime.TotalSeconds > 0 ? distanceTravelled / measurementTime.TotalSeconds : double.NaN;
			// Mid discharge as a fraction of the total, e.g. |72 / 90| = 0.8. NaN when the total
			// is zero.
			var windVelocityRatio = (processedSample != null && Math.Abs(accumulatedDischargeTotal) > 0) ? Math.Abs(accumulatedDischargeMid / accumulatedDischargeTotal) : double.NaN;

			var correctedTotalDischarge = double.NaN;
			// A corrected total exists only with bottom-track reference, a processed sample and a
			// Loop or Smba correction; otherwise it stays NaN. Both methods receive every sample
			// and a newly built user setup.
			if (_transectSetup.SystemConfiguration.TrackReference == Data.TrackReference.BottomTrack && processedSample != null) {
				if (_transectSetup.SystemConfiguration.MovingBedCorrection.CorrectionType == MovingBedCorrectionType.Loop) {
					correctedTotalDischarge = LoopMethod.GetCorrectedTotalDischarge(_data.ToArray(), _transectSetup.SystemConfiguration.MovingBedCorrection.MovingBedVelocity, GetUserSetupFromTransectSetup(_transectSetup));
				} else if (_transectSetup.SystemConfiguration.MovingBedCorrection.CorrectionType == MovingBedCorrectionType.Smba) {
					correctedTotalDischarge = SmbaMethod.GetCorrectedTotalDischarge(_data.ToArray(), _transectSetup.SystemConfiguration.MovingBedCorrection.MovingBedVelocity, _transectSetup.SystemConfiguration.MovingBedCorrection.NearBedVelocity, GetUserSetupFromTransectSetup(_transectSetup));
				}
			}

			// The first gauge height and time belong to the start edge, and the last pair to the
			// other edge.
			TransectSummary = new AdcpMeasurementSummary(
				firstSampleTime,
				measurementTime,
				_transectSetup.EdgeConfiguration.LeftBank.DistanceToBank,
				_transectSetup.EdgeConfiguration.RightBank.DistanceToBank,
				distanceTravelled,
				transectMaxWidth,
				totalWidth,
				accumulatedDischargeArea,
				averageSpeed,
				averageVe,
				processedSample?.RiverMoving.PResult.AccumulatedDischarge.LeftInCms ?? double.NaN,
				processedSample?.RiverMoving.PResult.AccumulatedDischarge.RightInCms ?? double.NaN,
				processedSample?.RiverMoving.PResult.AccumulatedDischarge.TopInCms ?? double.NaN,
				processedSample?.RiverMoving.PResult.AccumulatedDischarge.BotInCms ?? double.NaN,
				accumulatedDischargeMid,
				accumulatedDischargeTotal,
				correctedTotalDischarge,
				windVelocityRatio,
				maxDepth,
				averageWidth,
				_transectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank ? _transectSetup.EdgeConfiguration.LeftBank.GaugeHeight : _transectSetup.EdgeConfiguration.RightBank.GaugeHeight,
				_transectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank ? _transectSetup.EdgeConfiguration.LeftBank.GaugeHeightObservationTime : _transectSetup.EdgeConfiguration.RightBank.GaugeHeightObservationTime,
				_transectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank ? _transectSetup.EdgeConfiguration.RightBank.GaugeHeight : _transectSetup.EdgeConfiguration.LeftBank.GaugeHeight,
				_transectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank ? _transectSetup.EdgeConfiguration.RightBank.GaugeHeightObservationTime : _transectSetup.EdgeConfiguration.LeftBank.GaugeHeightObservationTime);
		}
	}
}
