/*
 * Accumulates a weighted error sum and count: AddError(2, 3) adds 6 to the sum and 3 to the count.
 * Average returns 0/0, which is NaN, while Count is 0.
 */
namespace G4CompassMath.Data
{
    public class ErrorCell
    {
        public double ErrorSum
        {
            get;
            set;
        }

        public int Count
        {
            get;
            set;
        }

        public ErrorCell()
        {
            ErrorSum = 0;
            Count = 0;
        }

        public void AddError(double err, int weight = 1)
        {
            ErrorSum += weight * err;
            Count += weight;
        }

        public double Average()
        {
            return ErrorSum / Count;
        }
    }
}
