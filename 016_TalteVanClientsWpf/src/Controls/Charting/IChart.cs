namespace TalteVan.Clients.Wpf.Controls.Charting
{
    /// <summary>
    /// A control that shows a chart model.
    /// </summary>
    public interface IChart
    {
    }
}
