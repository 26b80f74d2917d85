/*
 * Enumerations for profile fit method, profile range, profile section and bottom-discard mode,
 * with containers for extrapolation results and fit coefficients. MovingBoatCalculationsHelper
 * maps the transect configuration onto these types, and each container's Reset returns it to zero
 * values.
 */
namespace TalteVan.Framework.Calculations
{
	public class ProfileExtrapolation
	{
		public enum ExtrapolationType
		{
			Constant = 0,
			PowerFit = 1,
			ThreePointSlope = 2
		};

		public enum ProfileRangeType
		{
			Full = 0,
			NumberOfCells = 1,
			Fraction = 2
		};

		public enum ProfileSectionType
		{
			TopSection = 0,
			BottomSection = 1,
			MidSection = 2
		};

		public enum DiscardCellType
		{
			DiscardCells = 0,
			DiscardPercent = 1
		};

		public class Results
		{
			public int FirstGoodCellIndex { get; set; }
			public int LastGoodCellIndex { get; set; }
			public int ValidCellCount { get; set; }
			public double TopWidthInM { get; set; }
			public double MidWidthInM { get; set; }
			public double BotWidthInM { get; set; }
			public double MeanSpeedInMs { get; set; }
			public double[] MeanVelocityInMs { get; set; }
			public double[] TopVelocityInMs { get; set; }
			public double[] MidVelocityInMs { get; set; }
			public double[] BotVelocityInMs { get; set; }

			/// <summary>
			/// Allocates new two-element velocity arrays on each call; they are null before the
			/// first Reset.
			/// </summary>
			public void Reset() {
				FirstGoodCellIndex = 0;
				LastGoodCellIndex = 0;
				ValidCellCount = 0;
				TopWidthInM = 0.0;
				MidWidthInM = 0.0;
				BotWidthInM = 0.0;
				MeanSpeedInMs = 0.0;
				MeanVelocityInMs = new double[2];
				TopVelocityInMs = new double[2];
				MidVelocityInMs = new double[2];
				BotVelocityInMs = new double[2];
			}
		};

		public class ExtrapolationCoefficients
		{
			public double Constant { get; set; }
			public double Coefficient { get; set; }
			public double Power { get; set; }

			public void Reset() {
				Constant = 0.0;
				Coefficient = 0.0;
				Power = 0.0;
			}
		}
	}
}
