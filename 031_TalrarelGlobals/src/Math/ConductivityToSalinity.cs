using System;

// ReSharper disable InconsistentNaming

namespace Talrarel.Globals.Math
{
    /// <summary>
    /// PSS-78 practical salinity from in-situ conductivity, temperature and pressure.
    /// </summary>
    public static class ConductivityToSalinity
    {
        //       SALINITY FUNCTION
        //       FILE NAME: "SAL.BAS"
        //       ACTUAL SALINITY AND DERIVATIVE

        /// <summary>
        /// Calculates the practical salinity from the square root of the conductivity ratio.
        /// </summary>
        /// <param name="XR">Square root of the conductivity ratio.</param>
        /// <param name="XT">Temperature in Celsius minus 15.</param>
        /// <returns>Salinity in PSS-78 salinity.</returns>
        private static double SAL(double XR, double XT)
        {
            // At XT = 0 (15 °C) and XR = 1, the terms sum to 35.000, so a conductivity ratio of 1
            // gives salinity 35.
            return ((((2.7081 * XR - 7.0261) * XR + 14.0941) * XR + 25.3851) * XR - 0.1692) * XR + 0.008 + XT / (1 + 0.0162 * XT) * (((((-0.0144 * XR + 0.0636) * XR - 0.0375) * XR - 0.0066) * XR - 0.0056) * XR + 0.0005);
        }

        //       FUNCTION DSAL(XR,XT)
        //       DERIVATIVE OF SALINITY FUNCTION SAL(XR,XT) WITH RESPECT TO XR
        //       XT IS TEMPERATURE IN DEGREES CELSIUS
        //       XR =SQR(RT) WHERE RT=(*CONDUCTIVITY RATIO OF T AT XT BUT NO P
        //       AND PRESSURE 1ATM. REF. TO STANDARD MEAN OCEAN WATER (35 O/OO SALT)
        //       THE DERIVATIVE IS USED TO EVALUATE THE FUNCTION SAL BY MEANS OF
        //       THE NEWTON-RAPHSON METHOD

        private static double DSAL(double XR, double XT) 
        {
            // Term by term this is the XR derivative of SAL, e.g. 5 * 2.7081 = 13.5405.
            return (((13.5405 * XR - 28.1044) * XR + 42.2823) * XR + 50.7702) * XR - 0.1692 + XT / (1 + 0.0162 * XT) * ((((-0.072 * XR + 0.2544) * XR - 0.1125) * XR - 0.0132) * XR - 0.0056);
        }

        //       RATIO FUNCTION FOR 35 O/00, P=0

        private static double RT35(double XT)
        {
            // Takes temperature in Celsius, not T - 15. At 15 °C it evaluates to about 1.0000.
            return (((1.0031E-09 * XT - 6.9698E-07) * XT + 0.0001104259) * XT + 0.0200564) * XT + 0.6766097;
        }

        //         FILE NAME: "CALC_C.BAS"

        private static double C(double XP)
        {
            // Zero at zero pressure, so the pressure correction vanishes at the surface.
            return ((3.989E-15 * XP - 6.37E-10) * XP + 2.07E-05) * XP;
        }
            
        private static double B(double XT)
        {
            return (0.0004464 * XT + 0.03426) * XT + 1;
        }

        //       VERSION FOR USE WITH ECM

        private static double A(double XT)
        {
            return -0.003107 * XT + 0.4215;
        }

        //       PROGRAM TO CALCULATE SALINITY FUNCTION (S78)
        //       DSO-86-11, MARCH 1986, 35p.
        //FUNCTION RT35(XT) on p-26

        //FUNCTION C(XP) on p-28

        //FUNCTION B(XT, ) on p-29

        //FUNCTION A(XT) on p-29

        //FUNCTION SAL(XR, XT) on p-30

        //FUNCTION DSAL(XR, XT) on p-31

        //FUNCTION SAL78(CND, T, P) on p-33

        /// <summary>
        /// Salinity function (S78) from DSO-86-11, March 1986, 35p.
        /// </summary>
        /// <param name="CND">Conductivity in microsiemens per centimeter</param>
        /// <param name="T">Temperature in Celsius</param>
        /// <param name="P">Pressure in decibars</param>
        /// <returns>Computed salinity</returns>
        private static double SAL78(double CND, double T, double P)
        {
            var XT = T - 15.0;
            // 42914 µS/cm is the conductivity of standard seawater (salinity 35, 15 °C, 0 dbar),
            // so CND becomes the ratio R.
            CND = CND / 42914.0;

            double Result;
            double R;

            // HANDLE SPECIAL CASE OF 0.0
            if (CND <= 0.0005)
            {
                // Ratios at or below 0.0005 (about 21.5 µS/cm) return salinity 0 without further
                // evaluation.
                R = 0.0;
                Result = R;
                return Result;
            }

            // XT IS TEMPERATURE IN DEGREES CELSIUS
            // IN THESE FUNCTIONS XP = PRESSURE IN DBARS    
            // SCALED SO PRESSURE IS 1ATM OR 10DBARS
            // XR=SQR(RT) WHERE RT =(TO RATIO OF SAMPLE AT XT BUT NO P)

            // IN THIS FUNCTION WE CALCULATE XR

            var XR = CND / (RT35(T) * (1 + C(P) / (B(T) + A(T) * CND)));

            // Abs keeps the square root defined if the corrected ratio comes out negative. XR is
            // now sqrt(Rt).
            XR = System.Math.Sqrt(System.Math.Abs(XR));

            // THIS CODE USES A FORMULA SPECIFIC TO PRACTICAL SALINITY
            // AND CANNOT BE USED TO COMPUTE ABSOLUTE SALINITY.
            // FOR THAT YOU MUST USE A FORMULA THAT INCLUDES LATITUDE & ALTITUDE,
            // OR FOR BETTER RESULTS, LATITUDE, LONGITUDE, ALTITUDE, DEPTH & TIME.

            R = SAL(XR, XT);
            Result = R;
            return Result;
        }
            

        public static double GetSal78(double conductivityInMicroSiemensPerCentimeter, double temperatureInCelsius,
            double pressureInDecibars)
        {
            // Multiplying by 1.00024 converts ITS-90 temperature to the IPTS-68 scale that the
            // PSS-78 polynomials use.
            return SAL78(conductivityInMicroSiemensPerCentimeter, temperatureInCelsius * 1.00024, pressureInDecibars);
        }
    }
}
