using System;
using System.Collections.Generic;
using TalteVan.Framework.Data;

namespace TalteVan.Framework.FlowCalculations
{
  //Class of constant extension methods
  public static class Extensions
  {
    /// <summary>
    /// This is the sample standard deviation computed in one pass with a running mean and M2. It is
    /// 0 for fewer than two values.
    /// </summary>
    public static double StandardDeviation( this IEnumerable<double> values )
    {
      double mean = 0.0;
      double M2 = 0.0, result = 0.0;
      int n = 0;
      double delta;
      foreach (double value in values)
      {
        n++;
        delta = value - mean;
        mean = mean + delta / n;
        M2 = M2 + delta * (value - mean);
      }
      if (n > 1)
      {
        result = Math.Sqrt(M2 / (n - 1));
      }
      return result;

    }

    /// <summary>
    /// Returns true if this double is within the prescribed percentage of another double
    /// i.e. If percentage is Equal to 5, and the difference between this double and the second
    /// one is only less than 5% then this returns true.
    /// </summary>
    /// <param name="d1"></param>
    /// <param name="d2"></param>
    /// <param name="percent"></param>
    /// <returns></returns>
    public static bool BasicallyEquals( this double d1, double d2, double percent )
    {
      //Find the difference between these two numbers
      double diff = Math.Abs( d1 - d2 );
      // The tolerance is taken from d1 alone, so the test is not symmetric. When d1 is 0, only an
      // exact match passes.
      double percentOf = Math.Abs( percent*d1/100 );
      return ( diff <= percentOf );
    }

    /// <summary>
    /// Returns true if this double is within the prescribed percentage of another double
    /// i.e. If percentage is Equal to 5, and the difference between this double and the second
    /// one is only less than 5% then this returns true.
    /// </summary>
    /// <param name="d1"></param>
    /// <param name="d2"></param>
    /// <returns></returns>
    public static bool BasicallyEquals( this double d1, double d2 )
    {
      // percent is in percent, so this allows a relative difference of 1e-10.
      return d1.BasicallyEquals( d2, .00000001 ); //Default of 8 decimal points accuracy
    }

    /// <summary>
    /// All three components must match within the default tolerance.
    /// </summary>
    public static bool BasicallyEquals( this XyzData p1, XyzData p2 )
    {
      bool value = p1.X.BasicallyEquals( p2.X );
      value &= p1.Y.BasicallyEquals( p2.Y );
      value &= p1.Z.BasicallyEquals( p2.Z );
      return value;
    }
  }
}
