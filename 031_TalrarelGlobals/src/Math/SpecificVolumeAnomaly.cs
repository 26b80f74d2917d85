using System;

namespace Talrarel.Globals.Math
{
    /// <summary>
    /// Equation-of-state results for salinity in PSS-78, temperature in °C and pressure in
    /// decibars.
    /// </summary>
    public static class SpecificVolumeAnomaly
    {
        public static double CalculateSpecificVolumeAnomaly(double salinity, double temperature, double pressure)
        {
            double svan, sigma;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out svan, out sigma);
            return svan;
        }

        public static double CalculateWaterDensity(double salinity, double temperature, double pressure)
        {
            double svan, sigma;
            CalculateSpecificVolumeAnomalyAndSigma(salinity, temperature, pressure, out svan, out sigma);
            // SIGMA is density minus 1000 kg/m³.
            return sigma + 1000;
        }

        public static void CalculateSpecificVolumeAnomalyAndSigma(double S, double T, double P0, out double svan, out double SIGMA)
        {
			var SVT = 1028.1063;
			var SVP = 0.00048314;
			var s1p5 = 28.106331;

			// PROGRAM TO CALCULATE SPECIFIC VOLUME ANOMALY IN 10E-8 M3/KG 
			// SVAN=SPECIFIC VOLUME ANOMALY 
			// MARCH 1988     

			var P = P0 / 10.0;
			// P is in bars (decibars / 10). Abs keeps the square root defined for a negative
			// salinity.
			var SI = System.Math.Sqrt(System.Math.Abs(S)); // SQUARE ROOT S
            
			// COMPUTE UNPRESSURED TERM (I.E. THE DENSITY @ 1ATM).

			// F = C5*T^5 + C4*T^4 + C3*T^3 + C2*T^2 + C1*T + C0
			var A = ((((6.536332E-09 * T - 1.120083E-06) * T + 1.001685E-04) * T - 0.00909529) * T + 0.06793952) * T - 28.263737;

			// G = D4*T^4 + D3*T^3 + D2*T^2 + D1*T
			var B = (((5.3875E-09 * T - 8.24670E-07) * T + 7.6438E-05) * T - 0.00408990) * T + 0.824493;

			// H = E2*T^2 + E1*T
			var C = (-1.6546E-06 * T + 0.00010227) * T - 0.00572466;

			// R3 is the density anomaly at atmospheric pressure relative to the reference water
			// held in SVT.
			var R3 = ((SVP * S + C * SI + B) * S + A);

			var V350P = 1.0 / SVT;
			var SVA = -R3 * V350P / (SVT + R3);
			SIGMA = R3 + s1p5;

			// SVAN( , SIGMA(1,0,0)) = at atmospheric pressure
            svan = SVA * 1e8;

			// At zero pressure the atmospheric results above are already final for both outputs.
			if (P == 0)
			{
				return;
			}

			var A2 = (9.16970E-10 * T + 2.0816E-08) * T - 9.9348E-07;
			var A1 = (5.2787E-08 * T - 6.12293E-06) * T + 3.47718E-05;
			var A3 = A1 + A2 * S;

            var BP = 1.910750E-04;
            var CP = (-1.6078E-06 * T - 1.09810E-05) * T + 0.0022838;
            var AP = ((-5.779050E-07 * T + 0.000116092) * T + 0.00143713) * T - 0.1194975;
			var B3 = (BP * SI + CP) * S + AP;

            var E150 = (-0.00053009 * T + 0.016483) * T + 0.07944;
            var D150 = ((-6.167E-05 * T + 0.0109987) * T - 0.603459) * T + 54.6746;
            var F150 = (((-5.155288E-05 * T + 0.01360477) * T - 2.327105) * T + 148.4206) * T - 1930.06;
			var FP = (E150 * SI + D150) * S + F150;

			// RP is the sample's pressure term in bars, and V350 is the matching term for the
			// reference water. Both feed the pressure-corrected anomaly.
			var RP = (A3 * P + B3) * P + FP;

            var V350 = (5.03217E-05 * P + 3.359406) * P + 21582.27;
            double V350PC = P / V350;
            var V350PK = 1.0 - V350PC;

			// SVAN(S,T,P) = at pressure P (10dbar = 1Atm).
            SVA = SVA * V350PK + (V350P + SVA) * P * RP / (V350 * (V350 + RP));
            // Scaled to units of 1e-8 m³/kg, as the header states.
            svan = SVA * 1e8;

            // Recompute density with pressure added using final SVA value.
            V350PK = V350P * V350PK;
            double A4 = V350PC / V350PK;
            var A5 = SVA / (V350PK * (V350PK + SVA));
            SIGMA = s1p5 + A4 - A5;
        }
    }
}
