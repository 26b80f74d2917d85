using System.Drawing;
using TalteVan.Framework.Utilities;
using TalteVan.Units;
using TalteVan.UI.Controls;
using Xunit;

namespace TalteVan.FlowTracker.Desktop.Tests
{
    public class SimpleChartTests
    {
        [Fact]
        public void ALongPointMeasurementChartDraws()
        {
            // The point measurement chart's frame and a 609 s averaging time, one sample a second.
            var info = new SimpleChartDisplayInfo("Temperature", Measurements.Temperature, 3, 609);
            for (int i = 0; i < 609; i++) info.Data.Append(new[] { 15 + i % 7 / 10.0 });
            using (var bitmap = new Bitmap(320, 240))
            using (var graphics = new GraphicsX(bitmap))
            {
                new SimpleChartControl(new Rectangle(3, 3, 233, 153), info).RenderToGraphics(graphics, Point.Empty);
            }
        }
    }
}
