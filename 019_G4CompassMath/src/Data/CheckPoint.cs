/*
 * Groups one check measurement: the raw CalSample, a PlaneM vector, the reference heading it is
 * compared against, and the CheckPointResult computed from them. The full constructor stores the
 * given objects without copying. The parameterless one fills every reference with a fresh default
 * object, so none is null.
 */
namespace G4CompassMath.Data
{
    public class CheckPoint
    {
        // result of calculation
        public CheckPointResult Result
        {
            get;
            set;
        }

        // raw, uncorrected sample
        public CalSample RawSample
        {
            get;
            set;
        }

        public CalPoint PlaneM
        {
            get;
            set;
        }

        public double ReferenceHeading
        {
            get;
            set;
        }

        public CheckPoint(CalSample rawSample, CalPoint planeM, double referenceHeading, CheckPointResult result)
        {
            RawSample = rawSample;
            PlaneM = planeM;
            ReferenceHeading = referenceHeading;
            Result = result;
        }

        public CheckPoint()
        {
            Result = new CheckPointResult();
            RawSample = new CalSample();
            PlaneM = new CalPoint();
            ReferenceHeading = 0;
        }
    }
}
