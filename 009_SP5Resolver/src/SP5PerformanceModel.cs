using System;

namespace SP5Resolver
{
    /// <summary>
    ///     SP5PerformanceModel: the velocity noise a profile's settings let a beam expect in a cell
    ///     of a given correlation score.
    /// </summary>
    /// <remarks>
    /// Model (pulse-pair / covariance estimator): a beam velocity is the phase φ of the echo's
    /// autocorrelation at the profile's lag, v = Va * φ / π, where Va is the profile's velocity
    /// ambiguity. For a correlation ρ taken over M independent range samples the phase has the
    /// standard deviation sqrt((1 - ρ²) / (2 * M * ρ²)), so one ping expects
    /// STD = Va / π * sqrt((1 - ρ²) / (2 * M * ρ²)).
    /// Echoes a pulse length apart are independent, so M is the cell size over the pulse length,
    /// but no more than the samples the receiver takes over the cell (at f0 / f0Div, with the cell
    /// taken along the beam, cellSize / cosTilt, and two-way travel at the sound speed), and no
    /// less than one. The profile averages its pings, so STE = STD / sqrt(pings).
    /// </remarks>
    public class SP5PerformanceModel
    {
        private readonly double _velocityPerRadian;
        private readonly double _independentSamples;
        private readonly int _pings;

        public SP5PerformanceModel(double f0, double f0Div, double soundSpeed, double cosTilt,
            int pings, int codeLength, int codeSeparation, int codeRepetitions,
            double blankingDistance, double pulseLength, double correlationLag, double pulseLag,
            double cellSize, double cellStart, double velocityAmbiguity)
        {
            // A sound speed of 0 gives no sampling limit (division by zero gives infinity).
            double samplesPerCell = 2d * (cellSize / cosTilt) * f0 / (soundSpeed * f0Div);
            _independentSamples = Math.Max(1d, Math.Min(cellSize / pulseLength, samplesPerCell));
            _velocityPerRadian = velocityAmbiguity / Math.PI;
            _pings = pings;
        }

        /// <summary>
        /// Expected single-ping beam velocity standard deviation (m/s) for a correlation score in
        /// percent (0 to 100). A score of 0 carries no phase and gives infinity.
        /// </summary>
        public double ComputeExpectedBeamVelocitySTD(double correlationPercent)
        {
            if (correlationPercent < 0 || correlationPercent > 100)
                throw new ArgumentOutOfRangeException(nameof(correlationPercent), correlationPercent, "Correlation score must be 0 to 100 percent.");

            double rho2 = (correlationPercent / 100d) * (correlationPercent / 100d);
            return _velocityPerRadian * Math.Sqrt((1d - rho2) / (2d * _independentSamples * rho2));
        }

        /// <summary>
        /// Expected standard error (m/s) of the beam velocity averaged over the profile's pings.
        /// </summary>
        public double ComputeExpectedBeamVelocitySTE(double correlationPercent)
        {
            return ComputeExpectedBeamVelocitySTD(correlationPercent) / Math.Sqrt(_pings);
        }
    }
}
