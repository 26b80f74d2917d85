/*
 * Plain data holder for a pitch band and a roll band, each with minimum and maximum degrees, plus
 * one score per axis; nothing here computes them.
 */
namespace G4CompassMath.Calculations
{
    public class CompassCalTiltScore
    {
        /// <summary>
        /// Every band limit and both scores start at zero.
        /// </summary>
        public CompassCalTiltScore()
        {
            PitchBandMinInDegrees = 0;
            PitchBandMaxInDegrees = 0;
            RollBandMinInDegrees = 0;
            RollBandMaxInDegrees = 0;
            PitchScore = 0;
            RollScore = 0;
        }
        #region Public Properties

        public double PitchBandMinInDegrees { get; set; }

        public double PitchBandMaxInDegrees { get; set; }

        public double RollBandMinInDegrees { get; set; }

        public double RollBandMaxInDegrees { get; set; }

        public double PitchScore { get; set; }

        public double RollScore { get; set; }
        #endregion
    }
}
