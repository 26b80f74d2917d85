/*
 * Removes a linear pressure drift from a 1-based series, finds the deepest sample reached while
 * descending, and returns the per-step pressure rate. It subtracts a straight baseline from every
 * sample; the line starts at the first reading and its slope comes from the first-to-last
 * difference. dpdt is computed from consecutive corrected values, and a sample can become the
 * maximum only while dpdt exceeds twice MinimumVelocity.
 */
namespace Talrarel.Globals.Processing
{
    internal static class PressureCorrectionLinear
    {
        internal static void PerformCalculation(MatlabArray<double> Pressure, double dt, double MinimumVelocity,
            out MatlabArray<double> CorrectedPressure, out double MaximumDepth,
            out int MaxDepthSample, out MatlabArray<double> dpdt)
        {
            var StartP = Pressure[1];
            var EndP = Pressure[Pressure.Length];
            CorrectedPressure = new MatlabArray<double>(Pressure.Length);
            var SamplesPerScan = Pressure.Length;
            // Example: four samples at dt 1, starting at 10 and ending at 14, give slope 4 / 4 = 1
            // and baselines 10, 11, 12, 13.
            var MP = (EndP - StartP) / (SamplesPerScan * dt);
            MaximumDepth = 0.0;
            MaxDepthSample = 0;
            dpdt = new MatlabArray<double>(SamplesPerScan);
            dpdt[1] = 0.0;
            for(var i=1; i<=SamplesPerScan; i++)
            {
                var BP = (MP * ((i - 1)*dt)) + StartP;
                CorrectedPressure[i] = Pressure[i] - BP;
                if(i > 1)
                {
                    dpdt[i] = (CorrectedPressure[i] - CorrectedPressure[i - 1])/dt;
                }
                // MaximumDepth starts at 0 and dpdt[1] is 0, so if no sample is both positive and
                // descending fast enough, the outputs stay at depth 0 and sample 0.
                if(CorrectedPressure[i] > MaximumDepth && (dpdt[i] > (MinimumVelocity*2.0)))
                {
                    MaximumDepth = CorrectedPressure[i];
                    MaxDepthSample = i;
                }
            }
        }
    }
}
