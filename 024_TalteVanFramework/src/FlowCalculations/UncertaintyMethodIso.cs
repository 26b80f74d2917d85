using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Configuration;
using TalteVan.Globals;

namespace TalteVan.Framework.FlowCalculations
{
  //This class used if the real time uncertainty method is set to ISO
  public sealed class UncertaintyMethodIso : UncertaintyMethodBase
  {
    public UncertaintyMethodIso( DischargeUncertainty uncertaintyMethod, IList<Station> stations, Panel[] panels)
      :base( uncertaintyMethod )
    {
      // Results are computed only when the ISO method is selected. Otherwise every result stays
      // NaN.
      if (uncertaintyMethod == DischargeUncertainty.Iso)
      {
        // Each call works out only the terms its type selects and leaves the others at zero. That
        // way each component is the uncertainty that term alone would give.
        Overall = ComputeUncertaintyOverall(TUncertaintyCalculation.Overall, stations, panels, Double.NaN);
        DueToDepth = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToDepth, stations, panels, Double.NaN);
        DueToMeasurementMethod = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToMeasurementMethod, stations, panels, Double.NaN);
        DueToNumberVelocityVerticals = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToNumberVelocityVerticals, stations, panels, Double.NaN);
        DueToSystematicBias = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToSystematicBias, stations, panels, Double.NaN);
        DueToVelocity = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToVelocity, stations, panels, Double.NaN);
        DueToWidth = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToWidth, stations, panels, Double.NaN);
      }
    }

    /// <summary>
    /// Xm, Xs and Xb hold the last UnVa, Ua and Ub values worked out. The Avg properties collect
    /// per-vertical values during the Overall pass.
    /// </summary>
    public double Xm { get; private set; }

    public double Xb { get; private set; }

    public double Xs { get; private set; }

    public double AvgXe { get; private set; }

    public double AvgXp { get; private set; }

    public double AvgXd { get; private set; }


    public override void AssignResults( DischargeUncertaintyCalculations u )
    {
      u.Accuracy = DueToSystematicBias;
      u.Depth = DueToDepth;
      u.Velocity = DueToVelocity;
      u.Width = DueToWidth;
      u.Method = DueToMeasurementMethod;
      u.NumberOfStations = DueToNumberVelocityVerticals;
      u.Overall = Overall;
    }

    /// <summary>
    /// The result combines the section-wide terms with a discharge-weighted sum over the verticals.
    /// It is NaN unless at least two verticals take part and their discharges do not sum to zero.
    /// sectionAverageVelocity is not used here.
    /// </summary>
    public override double ComputeUncertaintyOverall(TUncertaintyCalculation type, IList<Station> stations, Panel[] panels, double sectionAverageVelocity)
    {
      double UncertaintyOverall = 0;       //Overall uncertainty
      double UnVa = 0;                     //Error contribution from number of verticals with point velocity measurements
      double Ua = 0;                       //Systematic error
      double Up = 0;                       //Measurement method error contribution
      double Um = 0;                       //Point velocity error contribution
      double Ue = 0;                       //Error contribution from velocity measurement devices
      double Ub = 0;                       //Error contribution from channel width
      double ud = 0;                       //Error contribution from flow depth
      double un = 0;                       //Sum of discharge per vertical squared multiplied by the vertical error contributions
      double sumqu = 0;                    //Sum of discharge per vertical

      // error contributions due to method and point velocity measurements
      UncertaintyTableEntry<int>[] Ump = new UncertaintyTableEntry<int>[]
      {            
        //# points, error/thresh
        new UncertaintyTableEntry<int>( 0, 0.075 ), //N/A manual entry
        new UncertaintyTableEntry<int>( 1, 0.075 ), //SA Avgerage
        new UncertaintyTableEntry<int>( 2, 0.035 ), //Surface
        new UncertaintyTableEntry<int>( 3, 0.0317 ), //0.2D
        new UncertaintyTableEntry<int>( 4, 0.0283 ), //0.2D, 0.8D
        new UncertaintyTableEntry<int>( 5, 0.025 ), //0.2, 0.6D, 0.8D
        new UncertaintyTableEntry<int>( 6, 0.025 ) //Weighted Average
      };

      //------------------------------------------------------------------
      // Uncertainty due to the number of verticals with measured velocities - UnVa
      //
      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToNumberVelocityVerticals))
      {
        // Verticals with no velocity method or a manual entry do not count as measured. For
        // example, 10 measured verticals give 0.32 * 10^-0.88, about 0.042.
        int valid = stations.Where(s => (s.VelocityMethod != VelocityMethod.None && s.VelocityMethod != VelocityMethod.ManualEntry)).Count();
        if (valid > 0)
          UnVa = 0.32 * Math.Pow(valid, -0.88);
        else
          UnVa = 0;
        Xm = UnVa;
      }
      //----------------------------------------------------------------
      // Uncertainty due to Systematic Bias - Ua
      //

      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToSystematicBias))
      {
        Ua = 0.01;
        Xs = Ua;
      }
      //----------------------------------------------------------------
      // Uncertainty due to channel width - Ub
      //
      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToWidth))
      {
        Ub = 0.005;
        
        Xb = Ub;
      }

      double w, x;
      int n;
      int emptyVerticals = 0;
      for (int i = 0; i < stations.Count; i++)
      {
        ud = 0;
        Ue = 0;
        Up = 0;

        // Unmeasured verticals count as one point. This keeps the division by n below defined.
        if (stations[i].VelocityMethod == VelocityMethod.None || stations[i].VelocityMethod == VelocityMethod.ManualEntry)
        {
          n = 1;
        }
        else
        {
          double[] fractionalDepths = stations[i].PointMeasurements.Select(m => m.FractionalDepth).ToArray();
          // Repeated readings at the same fractional depth count once.
          n = fractionalDepths.Distinct().ToArray().Count();
        }

        double depth = StationHelper.GetEffectiveDepth(stations[i]);
        XyzData meanVelocity = stations[i].Calculations.MeanVelocityInVertical;

        //Don't use empty verticals in the calculations
        if (depth == 0 || panels[i].Width == 0 || meanVelocity.X == 0 || Double.IsNaN(meanVelocity.X))
        {
          emptyVerticals++; //Reduces number of verticals than what is displayed in the GUI
          continue;
        }

        //----------------------------------------------------------------
        // Uncertainty due to the velocity measurement in the vertical - Ue
        //
        if (type == TUncertaintyCalculation.Overall || type == TUncertaintyCalculation.DueToVelocity)
        {
          // An unmeasured vertical gets a fixed 20% velocity uncertainty. A measured one uses the
          // standard error relative to the mean velocity.
          if (stations[i].VelocityMethod == VelocityMethod.None || stations[i].VelocityMethod == VelocityMethod.ManualEntry)
            Ue = 0.2;
          else if (GlobalUtilities.DoublesAreEqual(meanVelocity.X, 0))
            Ue = 0;
          else
            Ue = stations[i].Calculations.VelocityStandardError.X / Math.Abs(stations[i].Calculations.MeanVelocityInVertical.X);

          if (type == TUncertaintyCalculation.Overall)
            AvgXe += Ue;
        }

        //----------------------------------------------------------------
        // Uncertainty due to flow depth - ud
        //
        if (type == TUncertaintyCalculation.Overall || type == TUncertaintyCalculation.DueToDepth)
        {
          // Shallow verticals of 0.3 or less get three times the depth uncertainty.
          ud = depth > 0.3 ? 0.005 : 0.015;

          if (type == TUncertaintyCalculation.Overall)
            AvgXd += ud;
        }

        //----------------------------------------------------------------
        // Uncertainty due to the measurement method - Up
        //
        if (type == TUncertaintyCalculation.Overall || type == TUncertaintyCalculation.DueToMeasurementMethod )
        {
          UncertaintyTableEntry<int> e = Ump.Where(entry => entry.Key <= n).Last();
          Up = e.UncertaintyContribution;

          if (type == TUncertaintyCalculation.Overall)
            AvgXp += Up;
        }

        // This is the vertical discharge q = width * depth * mean velocity, used as the weight.
        w = panels[i].Width * depth * stations[i].Calculations.MeanVelocityInVertical.X;

        // The point velocity and device terms shrink with the number of points. The method term
        // does not. Um is zero throughout this method.
        if (n != 0)
          x = (Up * Up) + ((Um * Um) + (Ue * Ue)) / n;
        else
          x = Up * Up;

        //Sum of the vertical error contributions multiplied by q squared
        un = un + w * w * (Ub * Ub + ud * ud + x);
        sumqu = sumqu + w;
      }

      // This is the count of verticals that were not skipped as empty.
      double usedVerticals = ( (double)(stations.Count-emptyVerticals) );
      if ( usedVerticals > 1 )
      {
        // Overall = sqrt(UnVa² + Ua² + Σ(q²·(Ub² + ud² + x)) / (Σq)²).
        UncertaintyOverall = (sumqu == 0) ? Double.NaN : Math.Sqrt(UnVa * UnVa + Ua * Ua + un / (sumqu * sumqu));

        if ((type == TUncertaintyCalculation.Overall))
        {
          // The per-vertical sums become means over the verticals that were used.
          AvgXd /= usedVerticals;
          AvgXe /= usedVerticals;
          AvgXp /= usedVerticals;
        }
          
      }
      else
        UncertaintyOverall = Double.NaN;

      return UncertaintyOverall;
    }
  }
}
