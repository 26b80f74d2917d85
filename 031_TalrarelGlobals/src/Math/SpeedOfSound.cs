/*
 * Computes the speed of sound in seawater in m/s from salinity, temperature in Celsius and
 * pressure in decibars. The public method scales temperature by 1.00024 and calls SVEL. SVEL
 * evaluates nested polynomials in temperature and pressure, one for a pure-water term and others
 * for the salinity coefficients, then combines them. With zero salinity, temperature and pressure
 * the result is 1402.388.
 */
using System;

// ReSharper disable InconsistentNaming

namespace Talrarel.Globals.Math
{
    public static class SpeedOfSound
    {
        public static double GetSvelInMetersPerSecond(double salinityInPss78, double temperatureInCelsius, double pressureInDecibards)
        {
            return SVEL(salinityInPss78, temperatureInCelsius * 1.00024, pressureInDecibards);
        }

        private static double SVEL(double S, double T, double P0)
        {
            double DV0, DV, L, K, PP, PQ, PR, PT, T2;
            double Dp, SVEL0, OUT1, P;

            // The polynomials take pressure in bars, a tenth of the decibar input. The square root
            // takes the absolute value of salinity, so negative input does not produce NaN.
            P = P0 / 10.0;
            T2 = System.Math.Sqrt(System.Math.Abs(S));

            // DV0
            DV0 = 0.001727 - 0.0000079836 * P;

            // DV
            L = 7.3637E-05 + 1.7945E-07 * T;
            K = -0.019220 - 0.000044200 * T;
            DV = K + L * P;

            // Dp
            PP = (-0.0000000000003389 * T + 0.000000000006649) * T + 0.0000000001100;
            PQ = ((0.000000000007988 * T - 0.000000000160020) * T + 0.000000009104100) * T - 0.000000390640000;
            PR = (((-0.0000000002012200 * T + 0.0000000105070000) * T - 0.0000000648850000) * T - 0.000012580000) * T + 0.000094742; 
            PT = (((-0.0000000321000000 * T + 0.0000020060000000) * T + 0.0000716400000000) * T - 0.012620000000) * T + 1.38900000000;
            Dp = ((PP * P + PQ) * P + PR) * P + PT; 

            // SVEL0
            PP = (-0.0000000000023643 * T + 0.00000000038504) * T - 0.000000009772900;
            PQ = (((0.0000000000010405 * T - 0.00000000025335) * T + 0.000000025974000) * T - 0.0000017107000000) * T + 0.0000312600000000;
            PR = (((-6.1185E-10 * T + 1.3621E-07) * T - 8.1788E-06) * T + 0.0006898200000) * T + 0.153563;
            PT = ((((0.0000000031464000 * T - 1.478E-06) * T + 0.000334200) * T - 0.058085200) * T + 5.03711) * T + 1402.388;
            SVEL0 = ((PP * P + PQ) * P + PR) * P + PT;

            // OUTPUT
            OUT1 = SVEL0 + (Dp + DV * T2 + DV0 * S) * S;

            // The result is SVEL0 plus Dp times S, DV times S to the power 1.5, and DV0 times S
            // squared. PP, PQ, PR and PT are reused as scratch values, so the Dp block must finish
            // before the SVEL0 block overwrites them.
            return OUT1;
        }
    }
}
