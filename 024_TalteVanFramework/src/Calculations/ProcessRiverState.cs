/*
 * Holds the processing mode and the current and previous moving-boat step as plain ints. Callers
 * cast the enums for comparison, and Init sets all three back to zero: unknown and idle.
 */
namespace TalteVan.Framework.Calculations
{
	public class ProcessRiverState
	{
		public int Process { get; set; }
		public int Step { get; set; }
		/// <summary>
		/// Copied from Step after each sample, so the processor can see step changes.
		/// </summary>
		public int PreviousStep { get; set; }

		public enum DischargeProcessType
		{
			DischargeUnknown = 0,
			DischargeMovingBoat = 1
		};

		public enum MovingBoatStepType
		{
			MovingBoatIdle = 0,
			MovingBoatRunning = 1,
			MovingBoatStartEdge = 2,
			MovingBoatTransect = 3,
			MovingBoatEndEdge = 4
		};

		public void Init() {
			Process = (int)DischargeProcessType.DischargeUnknown;
			Step = (int)MovingBoatStepType.MovingBoatIdle;
			PreviousStep = (int)MovingBoatStepType.MovingBoatIdle;
		}

	}


}
