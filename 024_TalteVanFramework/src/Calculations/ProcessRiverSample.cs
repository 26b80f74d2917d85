/*
 * Bundles what RiverProcessor reads and writes for one sample: the current and previous raw
 * samples, their discharge results and GPS data, the active accumulator and the start and end edge
 * averages. The constructor creates empty objects for everything except AverageMovingStation, and
 * sets SoundSpeedCorrection to 1.0.
 */
using TalteVan.Framework.Data;
using RawSampleRiverSample = TalteVan.Framework.Data.RawSample.River.RiverSample;

namespace TalteVan.Framework.Calculations
{
	public class ProcessRiverSample
	{
		public RiverAccumulator Accumulator { get; set; }
		public RiverMovingDischarge AverageMovingStart { get; set; }
		public RiverMovingDischarge AverageMovingEnd { get; set; }
		/// <summary>
		/// Not created by the constructor, so it is null until assigned.
		/// </summary>
		public RiverMovingDischarge AverageMovingStation { get; set; }

		public RawSampleRiverSample ThisRiverAll { get; set; }
		public RawSampleRiverSample LastRiverAll { get; set; }
		public RiverMovingDischarge ThisMoving { get; set; }
		public RiverMovingDischarge LastMoving { get; set; }

		public RiverGps ThisRiverGps { get; set; }
		/// <summary>
		/// Written after each sample by copying fields in, so the same object persists across
		/// samples.
		/// </summary>
		public RiverGps LastRiverGps { get; set; }

		public double SoundSpeedCorrection { get; set; }

		public ProcessRiverSample() {
			Accumulator = new RiverAccumulator();
			AverageMovingStart = new RiverMovingDischarge();
			AverageMovingEnd = new RiverMovingDischarge();

			ThisMoving = new RiverMovingDischarge();
			LastMoving = new RiverMovingDischarge();

			ThisRiverGps = new RiverGps();
			LastRiverGps = new RiverGps();

			SoundSpeedCorrection = 1.0;
		}

	}
}
