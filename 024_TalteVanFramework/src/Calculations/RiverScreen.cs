using TalteVan.Framework.Data.RawSample.River;
using System;
using System.Linq;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// Screening that can be applied to RiverSurveyor or River single sample processing.
    /// Edge processing has separate screening that can be applied.
    /// </summary>
    public class RiverScreen
    {
        /// <summary>
        /// Default constructor requires all parameters since there are no defaults.
        /// </summary>
        /// <param name="enableCellScreening">Enables screening of cells using <see cref="MinCellSnr"/> and <see cref="MaxErrorVelocity"/>.</param>
        /// <param name="minCellSnr">Minimum cell snr ratio, only used if <see cref="UseCellScreening"/> is true.</param>
        /// <param name="maxErrorVelocity">Maximum error velocity.</param>
        /// <param name="minCorrelationScore">Minimum cell correlation score.</param>
        public RiverScreen(bool enableCellScreening, float minCellSnr, double maxErrorVelocity, double minCorrelationScore)
        {
            UseCellScreening = enableCellScreening;
            MinCellSnr = minCellSnr;
            MaxErrorVelocity = maxErrorVelocity;
            MinCorrelationScore = minCorrelationScore;
        }

        /// <summary>
        /// Enable the <see cref="MinCellSnr"/> and <see cref="MaxErrorVelocity"/> cell screening.
        /// </summary>
        public bool UseCellScreening { get; }

        /// <summary>
        /// Minimum cell snr ratio, only used if <see cref="UseCellScreening"/> is true.
        /// </summary>
        public float MinCellSnr { get; }

        /// <summary>
        /// Maximum tolerance of center cell velocities to the mean of the outside cells to apply screening.
        /// </summary>
        public double MaxErrorVelocity { get; }

        /// <summary>
        /// Minimum cell correlation score.
        /// Score between 0 and 1 that is applied to each cell.
        /// </summary>
        public double MinCorrelationScore { get; }

        /// <summary>
        /// Fixed bounds for every sample; each beam in ProfileBeams must exist up to this count, or
        /// indexing throws.
        /// </summary>
        private static int _maxBeamCount = 4;
        private static int _maxCellCount = 128;

        /// <summary>
        /// Pre screen the river data to allow screening of cells and sets the end of the depth profile
        /// </summary>
        /// <param name="riverAll">The river sample data</param>
        /// <param name="riverProfileScreen">The profile screen results that will updated here</param>
        /// <param name="disableBeamIndex">Disable this beam by this 0 based index, use a negative value to disable nothing</param>
        public void PreScreenRiverData(RiverSample riverAll, ref RiverProfileScreen riverProfileScreen, int disableBeamIndex)
        {
            // A fresh mask is allocated on every call, so no rejection carries over from an
            // earlier sample.
            riverProfileScreen.VelocityMask = new byte[_maxCellCount];

            // When cell screening is off the mask is left all zeros and every cell passes,
            // including the range screen below.
            if (UseCellScreening)
            {
                // Cell snr and cell correlation score screen
                for (int nBeam = 0; nBeam < _maxBeamCount; nBeam++)
                {
                    for (int nCell = 0; nCell < _maxCellCount; nCell++)
                    {
                        // The disabled beam is skipped, so its cells can neither reject nor keep a
                        // cell.
                        if (disableBeamIndex != nBeam)
                        {
                            // Cells past this beam's CellCount keep an snr of 0, so they fail any
                            // positive MinCellSnr.
                            double snr = 0;
                            if (riverAll.ProfileBeams[nBeam].CellCount > nCell)
                            {
                                snr = riverAll.ProfileBeams[nBeam].CellSnr[nCell];
                            }

                            if (snr < MinCellSnr)
                            {
                                // One failing beam rejects the cell for all beams, because the
                                // mask is shared across beams.
                                riverProfileScreen.VelocityMask[nCell] = 1;
                            }
                        }

                        // A NaN threshold turns correlation screening off, and cells already
                        // rejected are not tested again.
                        if (!double.IsNaN(MinCorrelationScore) && disableBeamIndex != nBeam
                            && riverAll.ProfileBeams[nBeam].CellCount > nCell
                            && riverProfileScreen.VelocityMask[nCell] == 0)
                        {
                            double corSCr = riverAll.ProfileBeams[nBeam].CellCorrelationScore[nCell];

                            // A NaN score does not reject the cell.
                            if (!double.IsNaN(corSCr) && corSCr < MinCorrelationScore)
                            {
                                riverProfileScreen.VelocityMask[nCell] = 1;
                            }
                        }
                    }
                }
            }

            // Beams with ranges screens
            if (UseCellScreening && riverAll.Bt.PingCount > 0)
            {
                // Range all beam ranges to find shortest range
                double minRange = uint.MaxValue;
                // Copied so that zeroing the disabled beam does not alter the sample's own range
                // data.
                double[] rangesInM = riverAll.Bt.Range.ToArray();
                if (disableBeamIndex >= 0)
                {
                    rangesInM[disableBeamIndex] = 0;
                }

                for (int nBeam = 0; nBeam < _maxBeamCount; nBeam++)
                {
                    // A range of zero is taken as a missing or disabled beam and is left out of
                    // the minimum.
                    if (Math.Abs(rangesInM[nBeam]) > 1e-7) // to handle missing beams
                    {
                        minRange = Math.Min(minRange, rangesInM[nBeam]);
                    }
                }

                // If minRange still equals the start value, no beam had a range and the range
                // screen is skipped.
                if (Math.Abs(minRange - uint.MaxValue) > 1e-7) // to handle when all beams disabled
                {
                    double processingLag = Calculations.AdpProfileResolution.AdpProfileResolver.GetProcessingLag(riverAll.Adp.PulseLag,
                        riverAll.Adp.CodeLength, riverAll.Adp.CorrelationLag);

                    // This gives the far edge of cell 0: blanking plus pulse plus one cell, then
                    // the lag is added. For example, 0.2 + 0.1 + 0.25 + 0.05 = 0.6 m.
                    double profileDistance = riverAll.Adp.BlankingDistance +
                                             riverAll.Adp.PulseLength +
                                             riverAll.Adp.CellSize;

                    profileDistance += processingLag;
                    for (int nCell = 0; nCell < _maxCellCount; nCell++)
                    {
                        // A cell whose far edge is beyond the shortest bottom range is rejected,
                        // and every later cell is rejected too.
                        if (profileDistance > minRange)
                        {
                            riverProfileScreen.VelocityMask[nCell] = 1;
                        }

                        profileDistance += riverAll.Adp.CellSize;
                    }
                }
            }
        }
    }
}
