/*
 * Holds the result set shared by the uncertainty calculators: one overall figure and six
 * per-source components, all NaN until a derived class computes them. Derived constructors fill
 * the components through ComputeUncertaintyOverall, AssignResults copies them into a calculations
 * object, and LargestContributor reads them back. UncertaintyTableEntry pairs a key with a
 * contribution for small lookup tables.
 */
using System;
using System.Collections.Generic;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Configuration;

namespace TalteVan.Framework.FlowCalculations
{
  public abstract class UncertaintyMethodBase
  {
    private DischargeUncertainty _uncertaintyMethod;

    public double DueToDepth { get; protected set; }

    public DischargeUncertainty UncertaintyMethod
    {
      get
      {
        return _uncertaintyMethod;
      }
      private set
      {
        // An undefined enum value, such as one cast from an out-of-range integer, is stored as
        // None instead of being kept.
        if (Enum.IsDefined(typeof (DischargeUncertainty), value))
          _uncertaintyMethod = value;
        else
          _uncertaintyMethod = DischargeUncertainty.None;
      }
    }

    public double DueToMeasurementMethod { get; protected set; }

    public double DueToNumberVelocityVerticals { get; protected set; }

    public double Overall { get; protected set; }

    public double DueToSystematicBias { get; protected set; }

    public double DueToVelocity { get; protected set; }

    public double DueToWidth { get; protected set; }

    /// <summary>
    /// Checks the six components in fixed order and keeps the first strictly largest, so a tie goes
    /// to the one checked earlier. NaN comparisons are false, so uncomputed components are skipped;
    /// if every component is NaN or not above zero, the result is Overall.
    /// </summary>
    public TUncertaintyCalculation LargestContributor()
    {
      TUncertaintyCalculation contributor = TUncertaintyCalculation.Overall;
      double largest = 0.0;
      if (DueToDepth > largest)
      {
        contributor = TUncertaintyCalculation.DueToDepth;
        largest = DueToDepth;
      }
      if (DueToMeasurementMethod > largest)
      {
        contributor = TUncertaintyCalculation.DueToMeasurementMethod;
        largest = DueToMeasurementMethod;
      }
      if (DueToNumberVelocityVerticals > largest)
      {
        contributor = TUncertaintyCalculation.DueToNumberVelocityVerticals;
        largest = DueToNumberVelocityVerticals;
      }
      if (DueToSystematicBias > largest)
      {
        contributor = TUncertaintyCalculation.DueToSystematicBias;
        largest = DueToSystematicBias;
      }
      if (DueToVelocity > largest)
      {
        contributor = TUncertaintyCalculation.DueToVelocity;
        largest = DueToVelocity;
      }
      if (DueToWidth > largest)
      {
        contributor = TUncertaintyCalculation.DueToWidth;
        largest = DueToWidth;
      }
      return contributor;
    }

    public UncertaintyMethodBase(DischargeUncertainty uncertaintyMethod)
    {
      UncertaintyMethod = uncertaintyMethod;
      // NaN marks a value as not computed; derived constructors overwrite only what their method
      // produces, so IVE leaves DueToMeasurementMethod and DueToNumberVelocityVerticals as NaN.
      Overall = Double.NaN;
      DueToDepth = Double.NaN;
      DueToMeasurementMethod = Double.NaN;
      DueToNumberVelocityVerticals = Double.NaN;
      DueToSystematicBias = Double.NaN;
      DueToVelocity = Double.NaN;
      DueToWidth = Double.NaN;
    }

    public abstract void AssignResults( DischargeUncertaintyCalculations u );

    public abstract double ComputeUncertaintyOverall( TUncertaintyCalculation type, IList<Station> stations, Panel[] panels, double sectionAverageVelocity);
  }

  class UncertaintyTableEntry<TKey>
  {
    public UncertaintyTableEntry( TKey key, double uncertaintyContribution )
    {
      Key = key;
      UncertaintyContribution = uncertaintyContribution;
    }

    public TKey Key
    {
      get;
      private set;
    }

    public double UncertaintyContribution
    {
      get;
      private set;
    }
  };
}
