/*
 * Holds one sample's processing output: geometry and depths, per-beam and per-cell velocity
 * arrays, extrapolation results, track, discharge and quality figures. The constructor creates the
 * nested result objects but leaves the arrays null until Reset runs. ResetNavigationAndDischarge
 * clears only track and discharge values and keeps profiles and depths.
 */
namespace TalteVan.Framework.Calculations
{
	public class ProcessingResult
	{
		public int NumberOfBeams { get; set; }
		public int NumberOfCells { get; set; }
		public double CellStartInM { get; set; }
		public double CellSizeInM { get; set; }
		public double SensorDepthInM { get; set; }
		public double WaterDepthInM { get; set; }
		public double BtDepthInM { get; set; }
		public double VbDepthInM { get; set; }
		public double BtMinBeamDepthInM { get; set; }
		public double BlankingPlusPulseLengthInM { get; set; }

		public int BadBtVelCount { get; set; }
		public int SampleCount { get; set; }

		public double[][] VelocityInMs { get; set; }
		public double[] DischargeInCumecs { get; set; }
		public byte[] VelocityMask { get; set; }
		public double[] NormalVelocity { get; set; }
		public double[][] VelocityStandardDeviation { get; set; }
		public double[][] VelocityCorrelation { get; set; }
		public double[][] Amplitude { get; set; }

		public ProfileExtrapolation.Results Extrapolation { get; set; }
		public ProfileExtrapolation.ExtrapolationCoefficients ExtrapolationCoefficients { get; set; }

		public SpatialResults SpatialTrack { get; set; }
		public DischargeResults Discharge { get; set; }
		/// <summary>
		/// Read by MovingBoatCalculationsHelper as the running totals up to this sample.
		/// </summary>
		public DischargeResults AccumulatedDischarge { get; set; }
		public QualityResults Quality { get; set; }

		public ProcessingResult() {
			Extrapolation = new ProfileExtrapolation.Results();
			ExtrapolationCoefficients = new ProfileExtrapolation.ExtrapolationCoefficients();
			SpatialTrack = new SpatialResults();
			Discharge = new DischargeResults();
			AccumulatedDischarge = new DischargeResults();
			Quality = new QualityResults();
		}

		/// <summary>
		/// Allocates new arrays on every call: 4 rows of 128 values for the per-beam arrays and 128
		/// values for the per-cell ones. Index ranges are fixed at those sizes. SampleCount and
		/// Quality are left untouched.
		/// </summary>
		public void Reset() {
			NumberOfBeams = 0;
			NumberOfCells = 0;
			CellStartInM = 0.0;
			CellSizeInM = 0.0;
			SensorDepthInM = 0.0;
			WaterDepthInM = 0.0;
			BtDepthInM = 0.0;
			VbDepthInM = 0.0;
			BtMinBeamDepthInM = 0.0;
			BlankingPlusPulseLengthInM = 0.0;
			BadBtVelCount = 0;

			VelocityInMs = new double[4][];
			VelocityStandardDeviation = new double[4][];
			VelocityCorrelation = new double[4][];
			Amplitude = new double[4][];
			for (int i = 0; i < VelocityInMs.Length; ++i) {
				VelocityInMs[i] = new double[128];
				VelocityStandardDeviation[i] = new double[128];
				VelocityCorrelation[i] = new double[128];
				Amplitude[i] = new double[128];
			}

			DischargeInCumecs = new double[128];
			VelocityMask = new byte[128];
			NormalVelocity = new double[128];

			Extrapolation.Reset();
			ExtrapolationCoefficients.Reset();
			SpatialTrack.Reset();
			Discharge.Reset();
			AccumulatedDischarge.Reset();
		}

		/// <summary>
		/// Keeps profiles, depths and extrapolation. It clears both navigation sets and both
		/// discharge sets, per-sample and accumulated.
		/// </summary>
		public void ResetNavigationAndDischarge() {
			SpatialTrack.ResetNavigation();
			SpatialTrack.ResetGpsNavigation();
			Discharge.Reset();
			AccumulatedDischarge.Reset();
		}
	}
}
