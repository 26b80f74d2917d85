/*
 * Estimates discharge uncertainty by the IVE approach, only for mid-section measurements. The
 * constructor runs ComputeUncertaintyOverall once for Overall and once each for bias, width, depth
 * and velocity; each pass leaves the unselected sources at zero, so a component result is the
 * total with only that source present. Depth and velocity standard uncertainties come from
 * ComputeStandardUncertainty, which measures how far each interior station departs from
 * straight-line interpolation between its neighbours. The Overall pass also stores per-panel
 * fractions and totals in the S* properties, whose arrays the constructor allocates first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Globals;

namespace TalteVan.Framework.FlowCalculations
{
  //This class used if the real time uncertainty method is set to IVE  
  public sealed class UncertaintyMethodIve : UncertaintyMethodBase
  {
    /// <summary>
    /// Only MidSection yields results; any other equation makes every pass return NaN.
    /// </summary>
    private DischargeEquation _dischargeEquation;

    public UncertaintyMethodIve( DischargeEquation dischargeEquation, DischargeUncertainty uncertaintyMethod, IList<Station> stations, Panel[] panels, double sectionAverageVelocity)
      :base( uncertaintyMethod )
    {
      _dischargeEquation = dischargeEquation;
      if (uncertaintyMethod == DischargeUncertainty.Ive)
      { 
        // Sized by panel count but indexed by station in the loop below, so there must be no more
        // stations than panels.
        SFracUbi = new double[panels.Length];
        SFracUdi = new double[panels.Length];
        SFracUvi = new double[panels.Length];
        SFrac = new double[panels.Length];

        Overall = ComputeUncertaintyOverall(TUncertaintyCalculation.Overall, stations, panels, sectionAverageVelocity);
        DueToSystematicBias = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToSystematicBias, stations, panels, sectionAverageVelocity);
        DueToWidth = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToWidth, stations, panels, sectionAverageVelocity);
        DueToDepth = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToDepth, stations, panels, sectionAverageVelocity);
        DueToVelocity = ComputeUncertaintyOverall(TUncertaintyCalculation.DueToVelocity, stations, panels, sectionAverageVelocity);
      }
    }

    #region Properties

    public double SDepth { get; private set; }
    public double SVelocity { get; private set; }

    public double STotal { get; private set; }

    public double[] SFrac { get; private set; }

    public double[] SFracUbi { get; private set; }

    public double[] SFracUdi { get; private set; }

    public double[] SFracUvi { get; private set; }

    public double SumQ { get; private set; }

    #endregion

    #region region New method and redos

    public override void AssignResults( DischargeUncertaintyCalculations u )
    {
      u.Accuracy = DueToSystematicBias;
      u.Depth = DueToDepth;
      u.Velocity = DueToVelocity;
      u.Width = DueToWidth;
      u.Overall = Overall;
    }

    /// <summary>
    /// With fewer than six stations it returns 0 and no floor is applied. Each usable station's
    /// value is predicted from its neighbours: a is the right gap over the full span, b the
    /// interpolated value, c the residual, and c² is divided by 2(1−a+a²). Example: locations 1, 2,
    /// 4 give a=2/3; data 5, 7, 3 give b≈4.33, c≈2.67, adding about 4.57 to sumd.
    /// </summary>
    private double ComputeStandardUncertainty( StationType[] stationType, double[] locations, double[] data, double lowerLimit )
    {
      double StandardUncertainty;
      double a, b, c;
      double sumd = 0, Usm = 0;
      if (locations.Count() >= 6)
      {
        // station uncertainty contributions
        int nQ = 0;
        for (int n = 0; n < locations.Count(); n++)
        {
          // Skipping both ends and any station on or beside a bank or island also guarantees that
          // n−1 and n+1 exist for the formula below.
          if ((stationType[n].IsBankOrIsland()) || (n == 0) || (n == (locations.Count() - 1)) || (n > 0 && stationType[n-1].IsBankOrIsland()) || (n < (locations.Count() - 1) && stationType[n+1].IsBankOrIsland()))
          { //Bank, island, edge or neighbouring station
          }
          else
          {
            a = (locations[n + 1] - locations[n]) / (locations[n + 1] - locations[n - 1]);
            b = (a * (data[n - 1])) + ((1 - a) * data[n + 1]);
            c = (data[n]) - b;
            sumd = sumd + ((c * c) / (2 * (1 - a + a * a)));
            nQ = nQ + 1;
          }
        }

        // Residuals are pooled with nQ−1 degrees of freedom; with one or no usable station Usm is
        // 0, which the floor then raises to lowerLimit.
        if (nQ > 1)
          Usm = Math.Sqrt(sumd / (nQ - 1));
        else
          Usm = 0;

        if (Usm < lowerLimit)
          Usm = lowerLimit;
        StandardUncertainty = Usm;
      }
      else
      {
        StandardUncertainty = 0;
      }
      return StandardUncertainty;
    }

    /// <summary>
    /// Returns NaN unless at least two panels carry discharge and their sum is non-zero; otherwise
    /// sqrt(Ua² + Σq²(Uw² + (Ud/depth)² + (Uv/velocity)²)/(Σq)²). Example: two panels of q=1 with
    /// only Uw=0.005 give sqrt(2·0.000025/4)≈0.0035.
    /// </summary>
    public override double ComputeUncertaintyOverall( TUncertaintyCalculation type, IList<Station> stations, Panel[] panels, double sectionAverageVelocity )
    {
      // IVE is only calculated for SVarea
      if (_dischargeEquation != DischargeEquation.MidSection)
      {
        return Double.NaN;
      }

      double UncertaintyOverall = 0;       //Overall uncertainty
      double Ua = 0;                       //Systematic error
      double Uw = 0;                       //Error contribution due to width meas uncertainty
      double Ud = 0;                       //Error contribution from flow depth
      double Uv = 0;                       //Error contribution from velocity - estimate standard
      double Ufracv;                      //Error contribution from the velocities fraction of discharge
      double Ufracd;                      //Error contribution from the flow/depth fraction of discharge
      double u = 0;                     //Discharge of the vertical
      double sumq = 0;                    //Sum of discharges
      int emptyVerticals = 0;

      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToSystematicBias))
      {
        Ua = 0.010;
      }

        // error contributions due to width
      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToWidth))
      {
        Uw = 0.005;
      }
   
      // across stations
      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToDepth))
      {
        StationType[] stationTypes = stations.Select( s => s.StationType ).ToArray();
        double[] locations = stations.Select( s => s.Location ).ToArray();
        double[] depths = stations.Select( s => StationHelper.GetEffectiveDepth( s ) ).ToArray();
        List<TalteVan.Framework.Handheld.UnitType> units = stations.SelectMany( s => s.PointMeasurements.Select(m => m.HandheldInfo.Units) ).ToList();
        // Depth floor is 0.10 ft converted to base units if any point measurement used English
        // units, otherwise 0.02 in base units.
        double lowerLimit = units.Any( unit => unit == TalteVan.Framework.Handheld.UnitType.English ) ? MeasurementTypeImplementations.LengthMeasurementType.FootUnit.ConvertToBaseUnit(0.10) : 0.02;

        Ud = ComputeStandardUncertainty( stationTypes, locations, depths, lowerLimit);
        SDepth = Ud;
      }

      // across stations
      if ((type == TUncertaintyCalculation.Overall) || (type == TUncertaintyCalculation.DueToVelocity))
      {
        StationType[] stationTypes = stations.Select( s => s.StationType ).ToArray();
        double[] locations = stations.Select( s => s.Location ).ToArray();
        // Velocities come from panels while locations and types come from stations, so index n
        // must refer to the same vertical in both.
        double[] velocities = panels.Select( p => p.Velocity.X ).ToArray();
        // Velocity floor is 1% of the section average with a minimum of 0.0025, e.g. 0.5 gives
        // 0.005 and 0.1 gives 0.0025.
        double lowerLimit = Math.Max(sectionAverageVelocity * 0.01, 0.0025);
        Uv = ComputeStandardUncertainty(stationTypes, locations, velocities, lowerLimit);
        SVelocity = Uv;
      }

      double QTotal = 0;

      // error contributions from station measurements - Ivicsics
      for (int n = 0; n < stations.Count; n++)
      {
        //Don't use empty panels in the calculations
        if ((GlobalUtilities.DoublesAreEqual(panels[n].Discharge, 0)) || (Double.IsNaN(panels[n].Discharge)))
        {
          // Skipped panels still count in stations.Count, so emptyVerticals is subtracted below
          // when checking that at least two panels contributed.
          emptyVerticals++; //Reduces number of verticals than what is displayed in the GUI
          continue;
        }

        // Absolute depth and velocity uncertainties become relative by dividing by this vertical's
        // effective depth and panel velocity.
        Ufracd = Ud / StationHelper.GetEffectiveDepth(stations[n]);
        Ufracv = Uv / panels[n].Velocity.X;
        u = panels[n].Discharge;

        sumq = sumq + u;//Discharge of this vertical
        QTotal = QTotal + (u * u * ((Uw * Uw) + (Ufracd * Ufracd) + (Ufracv * Ufracv)));

        if (type == TUncertaintyCalculation.Overall)
        {
          //store valid error contributions into an array
          SFracUbi[n] = Uw;
          // Written only on the Overall pass; skipped panels keep their earlier values, zero after
          // allocation.
          SFracUdi[n] = Ufracd;
          SFracUvi[n] = Ufracv;
          SFrac[n] = ((Uw * Uw) + (Ufracd * Ufracd) + (Ufracv * Ufracv));
        }
                                       
      }

      // total uncertainty
      if ((double)(stations.Count - emptyVerticals) > 1)
      {
        UncertaintyOverall = (GlobalUtilities.DoublesAreEqual(sumq, 0)) ? Double.NaN : Math.Sqrt(Ua * Ua + QTotal / (sumq * sumq));

        if (type == TUncertaintyCalculation.Overall)
        {
          //Turn global variables into storage for IVE 
          STotal = UncertaintyOverall;
          SumQ = sumq;
        }
      }
      else
        UncertaintyOverall = Double.NaN;

      return UncertaintyOverall;
    }
    #endregion
  }
}
