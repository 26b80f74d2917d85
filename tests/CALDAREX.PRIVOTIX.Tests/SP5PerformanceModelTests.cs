using System;
using SP5Resolver;
using Xunit;

namespace CALDAREX.PRIVOTIX.Tests
{
    /// <summary>
    /// The expected beam velocity noise the RS5 sample conversion hands to the SP5 resolver.
    /// </summary>
    public class SP5PerformanceModelTests
    {
        static SP5PerformanceModel Model(double cellSize, double pulseLength, double f0Div = 4, int pings = 4) =>
            new SP5PerformanceModel(3000000, f0Div, 1500, 1, pings, 1, 0, 1, 0.2, pulseLength, 0.1, 0, cellSize, 0.3, 1);

        [Fact]
        public void NoiseFallsWithCorrelationIndependentSamplesAndPings()
        {
            // One independent sample (cell = pulse), velocity ambiguity 1 m/s, correlation 50 %.
            double one = Math.Sqrt(0.75 / 0.5) / Math.PI;
            Assert.Equal(one, Model(0.5, 0.5).ComputeExpectedBeamVelocitySTD(50), 9);
            Assert.Equal(one / 2, Model(0.5, 0.5).ComputeExpectedBeamVelocitySTE(50), 9);
            Assert.Equal(one / 2, Model(2, 0.5).ComputeExpectedBeamVelocitySTD(50), 9);
            // Sampled only twice over the cell (f0 / 2000 at 1500 m/s), so two independent samples.
            Assert.Equal(one / Math.Sqrt(2), Model(1, 0.125, 2000).ComputeExpectedBeamVelocitySTD(50), 9);
            Assert.Equal(0, Model(1, 1).ComputeExpectedBeamVelocitySTD(100));
            Assert.Throws<ArgumentOutOfRangeException>(() => Model(1, 1).ComputeExpectedBeamVelocitySTD(150));
        }
    }
}
