namespace TalteVan.Framework.FlowCalculations
{
  using Data;

  public class Panel
  {
    /// <summary>
    /// Panel width, area, discharge
    /// </summary>
    public double Width;
    public double Area;
    public double Discharge;

    /// <summary>
    /// All three components of velocity
    /// </summary>
    public XyzData Velocity;

    /// <summary>
    /// Constructor
    /// </summary>
    public Panel()
    {
      // NaN marks a value not computed yet, so an unfilled panel cannot pass for a zero-width or
      // zero-flow panel.
      Width = double.NaN;
      Area = double.NaN;
      Discharge = double.NaN;
      Velocity = XyzData.UndefinedValue;
    }
  }
}
