/*
 * Plotter element contract that adds one call to schedule a graph refresh.
 */
using Microsoft.Research.DynamicDataDisplay;

namespace TalteVan.UI.Controls.D3Charting
{
  public interface ICustomGraph : IPlotterElement
  {
    void ScheduleRefreshGraph();
  }
}
