using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.QualityControl;

namespace TalteVan.Framework
{
	/// <summary>Provides functionality to recalculate.</summary>
	public static class CalculationsHelper
	{
		/// <summary>
		/// Recalculates existing processed velocities and depths in a data file and all contained stations and point measurements.
		/// </summary>
		/// <remarks>
		/// - Recalculates point measurements first.
		/// - Then recalculates stations.
		/// - Lastly, recalculates the file.
		/// - The section is considered NOT complete (influences the quality control calculations).
		/// Uses the last applicable controls to recalculate each section of the data file, for example: old logs can have a time average filter.
		/// and a distance average filter for point measurements.
		/// Data in the below order must be available for calculation:
		/// - One Level Point measurement: Level 1 = Velocities and Pitch/Roll Values
		/// - Two Level Point measurement: Level 2 = Velocities and Pitch/Roll Values
		/// - Three Level Point measurement: Level 3 = Velocities and Pitch/Roll Values
		/// - Mid-Section Level Points: Velocities and Pitch/Roll Values
		/// - Mid-Section Slices: Depth
		/// - File: StageStart and StageEnd
		/// </remarks>
		/// <param name="dataFile">Data file to recalculate.</param>
		/// <param name="pointMeasurementDetailsProvider">Function to get point measurement details.</param>
		/// <param name="beamCheckProvider">Function to get beam check summary details.</param>
		public static void DataFileRecalculateAllPlusDetails(
			ref DataFile dataFile,
			ref Func<PointMeasurement, PointMeasurementDetails> pointMeasurementDetailsProvider,
			ref Func<BeamCheckSummary, BeamCheck> beamCheckProvider)
		{
			// The converter builds corrected copies of the file and of both providers; the results
			// are handed back through the ref parameters, so callers must use the returned values
			// rather than the originals.
			var converter = new SoundSpeedCorrection(dataFile, pointMeasurementDetailsProvider, beamCheckProvider);

			// All three are replaced together, so the file and its detail providers stay
			// consistent with one another.
			dataFile = converter.CorrectedDataFile;
			pointMeasurementDetailsProvider = converter.CorrectedPointMeasurementDetailsProvider;
			beamCheckProvider = converter.CorrectedBeamCheckProvider;
		}

		/// <summary>
		/// Recalculates existing processed velocities and depths in a data file and all contained stations and point measurements.
		/// </summary>
		/// <remarks>
		/// - Recalculates point measurements first.
		/// - Then recalculates stations.
		/// - Lastly, recalculates the file.
		/// - The section is considered complete (influences the quality control calculations).
		/// Uses the last applicable controls to recalculate each section of the data file, for example: old logs can have a time average filter.
		/// and a distance average filter for point measurements.
		/// Data in the below order must be available for calculation:
		/// - One Level Point measurement: Level 1 = Velocities and Pitch/Roll Values
		/// - Two Level Point measurement: Level 2 = Velocities and Pitch/Roll Values
		/// - Three Level Point measurement: Level 3 = Velocities and Pitch/Roll Values
		/// - Mid-Section Level Points: Velocities and Pitch/Roll Values
		/// - Mid-Section Slices: Depth
		/// - File: StageStart and StageEnd
		/// </remarks>
		/// <param name="dataFile">Data file to recalculate.</param>
		public static void DataFileRecalculateAll(DataFile dataFile)
		{
			// Treats the section as complete, which the quality control pass uses when deciding
			// its warnings.
			DataFileRecalculateAll(dataFile, true);
		}

		/// <summary>
		/// Recalculates existing processed velocities and depths in a data file and all contained stations and point measurements.
		/// </summary>
		/// <remarks>
		/// - Recalculates point measurements first.
		/// - Then recalculates stations.
		/// - Lastly, recalculates the file.
		/// Uses the last applicable controls to recalculate each section of the data file, for example: old logs can have a time average filter.
		/// and a distance average filter for point measurements.
		/// Data in the below order must be available for calculation:
		/// - One Level Point measurement: Level 1 = Velocities and Pitch/Roll Values
		/// - Two Level Point measurement: Level 2 = Velocities and Pitch/Roll Values
		/// - Three Level Point measurement: Level 3 = Velocities and Pitch/Roll Values
		/// - Mid-Section Level Points: Velocities and Pitch/Roll Values
		/// - Mid-Section Slices: Depth
		/// - File: StageStart and StageEnd
		/// </remarks>
		/// <param name="dataFile">Data file to recalculate.</param>
		/// <param name="sectionEnded">True if the sample is complete.</param>
		public static void DataFileRecalculateAll(DataFile dataFile, bool sectionEnded)
		{
			// Flow values must be computed before quality control runs, because the post-section
			// checks read the freshly computed results.
			FlowCalculationsMain.ComputeAll(dataFile);
			SmartQCCalculations.PostSection(dataFile, sectionEnded);
		}

		/// <summary>Called BEFORE a station measurement to detect suspect data and return the warnings.</summary>
		/// <remarks>This executes the smart quality control functionality that warns the operator of conditions that may
		/// indicate a poor measurement.</remarks>
		/// <param name="dataFile">Data file to warn.</param>
		/// <param name="station">The current station (end station at this time so Stationing may be off), can be null if no info.</param>
		/// <returns>Warning flags, None if none.</returns>
		public static QualityControlWarnings GetDischargeStationComputePreStationWarnings(DataFile dataFile, Station station)
		{
			// A missing file or configuration is reported as a logical error flag rather than
			// thrown, so callers always get a warning value back.
			if (dataFile == null || dataFile.Configuration == null)
			{
				return QualityControlWarnings.File_LogicalError;
			}
			// General mode files get no pre-station warnings; only the other collection modes run
			// the smart quality control checks.
			if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.General)
			{
				return QualityControlWarnings.None;
			}
			return SmartQCCalculations.PreStation(dataFile, station);
		}

		/// <summary>
		/// Recalculates existing processed velocities in a point measurement and writes as processed velocities.
		/// Uses the last applicable controls to recalculate each section of the point measurement.
		/// Level Points are computed first, then level 3, level 2, and then level 1 to generate mean velocity.
		/// The time and distance average filter is only applied at the mean velocity for each level.
		/// Data in the below order must be available for calculation:
		/// - One Level Point measurement: Level 1 = Velocities and Pitch/Roll Values
		/// - Two Level Point measurement: Level 2 = Velocities and Pitch/Roll Values
		/// - Three Level Point measurement: Level 3 = Velocities and Pitch/Roll Values
		/// - Mid-Section Level Points: Velocities and Pitch/Roll Values
		/// Also recomputes the quality control warnings associated with the point measurement.
		/// </summary>
		/// <param name="dataFile">Data file context.</param>
		/// <param name="pointMeasurement">Point measurement to recalculate.</param>
		public static void PointMeasurementCalculate(DataFile dataFile, PointMeasurement pointMeasurement)
		{
			// Null inputs are skipped silently and leave the point measurement's existing warnings
			// untouched.
			if (dataFile == null || dataFile.Configuration == null || pointMeasurement == null || pointMeasurement.Calculations == null)
			{
				return;
			}
			FlowCalculationsPointMeasurement.ComputePointMeasurement(dataFile.Configuration, pointMeasurement);
			// Warnings are recomputed after the velocities, because the checks depend on the new
			// values, and they overwrite any earlier warnings.
			pointMeasurement.Calculations.Warnings = SmartQCCalculations.PostPointMeasurement(dataFile, pointMeasurement);
		}

		/// <summary>
		/// Analyzes the specified beam check data to test against threshold values and generate any accompanying warnings.
		/// </summary>
		/// <param name="snrThreshold">The signal to noise ratio threshold for the probe model.</param>
		/// <param name="data">The raw beam check data that should be analyzed for warnings.</param>
		/// <param name="probeInfo">Information about the probe that was used to collect the beam check data.</param>
		/// <returns>Test result flags that indicate any accompanying warnings for the beam check.</returns>
		public static QualityControlWarnings AnalyzeBeamCheckData(double snrThreshold, IList<DiagnosticsSample> data, ProbeInfo probeInfo)
		{
			return AutomatedBeamCheck.GetWarnings(snrThreshold, data, probeInfo);
		}

		/// <summary>
		/// Summarize the mean velocities in vertical of all stations in a discharge data file, skipping undefined values.
		/// </summary>
		/// <param name="dataFile">Data file context.</param>
		/// <returns>The statistical summary</returns>
		public static MeasurementValueSummary GetOnDemandDischargeDataFileVelocitySummary(DataFile dataFile)
		{
			// Stations whose mean velocity X is NaN are left out, so an empty file or an all-NaN
			// file yields a summary over no values.
			return new MeasurementValueSummary(dataFile.Stations
				.Where(s => !double.IsNaN(s.Calculations.MeanVelocityInVertical.X))
				.Select(s => s.Calculations.MeanVelocityInVertical.X));
		}

		/// <summary>
		/// Summarize the velocities of the first point measurement of each station in a general data file, skipping undefined values.
		/// </summary>
		/// <param name="dataFile">Data file context.</param>
		/// <returns>The statistical summary</returns>
		public static XyzDataSummary GetOnDemandGeneralDataFileVelocitySummary(DataFile dataFile)
		{
			// Only the first point measurement of each station counts; stations without any are
			// skipped before indexing, so index 0 cannot be out of range.
			return new XyzDataSummary(dataFile.Stations
				.Where(s => s.PointMeasurements.Any())
				.Select(s => s.PointMeasurements[0].Calculations.Velocity)
				.Where(v => !v.IsUndefined));
		}

		/// <summary>
		/// Summarize the velocity standard errors of the first point measurement of each station in a general data file, skipping undefined values.
		/// </summary>
		/// <param name="dataFile">Data file context.</param>
		/// <returns>The statistical summary</returns>
		public static MeasurementValueSummary GetOnDemandGeneralDataVelocityStandardErrorSummary(DataFile dataFile)
		{
			// Same selection as the velocity summary, but on the X standard error, with NaN values
			// dropped.
			return new MeasurementValueSummary(dataFile.Stations
				.Where(s => s.PointMeasurements.Any())
				.Select(s => s.PointMeasurements[0].Calculations.VelocityStandardError.X)
				.Where(v => !double.IsNaN(v)));
		}
	}
}
