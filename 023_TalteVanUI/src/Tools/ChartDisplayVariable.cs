/*
 * Immutable pairing of one chart series color with its array of display points.
 */
using System.Drawing;

namespace TalteVan.UI.Tools
{
	public class ChartDisplayVariable
	{
		public ChartDisplayVariable(Color color, ChartDisplayPoint[] points)
		{
			Color = color;
			Points = points;
		}

		public Color Color { get; private set; }
		public ChartDisplayPoint[] Points { get; private set; }
	}
}
