/*
 * Stores a calibration time with two error figures in degrees. The default constructor uses
 * DateTime.MinValue and NaN errors, and NaN compares false against every number, so any <, > or ==
 * test on an unset error is false.
 */
using System;

namespace G4CompassMath.Data
{
    public class CalInfo
    {
        public DateTime CalTime
        {
            get;
            set;
        }

        public float AccErrorInDegrees
        {
            get;
            set;
        }

        public float MagErrorInDegrees
        {
            get;
            set;
        }

        public CalInfo(DateTime calTime, float accErrorInDegrees, float magErrorInDegrees)
        {
            CalTime = calTime;
            AccErrorInDegrees = accErrorInDegrees;
            MagErrorInDegrees = magErrorInDegrees;
        }

        public CalInfo()
        {
            CalTime = DateTime.MinValue;
            AccErrorInDegrees = float.NaN;
            MagErrorInDegrees = float.NaN;
        }
    }
}
