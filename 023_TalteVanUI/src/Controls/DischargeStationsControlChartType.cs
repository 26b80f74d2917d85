/*
 * Two chart choices for the discharge stations control: Discharge or Velocity.
 */
namespace TalteVan.UI.Controls
{
    public enum DischargeStationsControlChartType
    {
        Discharge,
        Velocity
    }
}
