/*
 * Draws a station's point velocities against percent depth as red squares, together with a fitted
 * 1/6-power velocity profile. The constructor does all the data work once: it converts each
 * measurement to a (depth percent, display-unit velocity) pair, fits the coefficient through
 * ComputeFit and ComputeFitRefine, samples the curve, and sets the padded x range and grid lines.
 * _validGraph is set only when every step succeeds. RenderToGraphics then maps these stored values
 * to pixels inside Frame, with 0 % depth at the top and 100 % at the bottom.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.Units;
using Control = TalteVan.UI.FormsX.Control;

namespace TalteVan.UI.Controls
{
	public class StationMeasurementsDistributionChart : Control
	{
		private const int FontSize = 10;
		/// <summary>
		/// Power of the profile v = a·h^Exponent, where h is the height above the bed in percent
		/// (100 minus the depth percent).
		/// </summary>
		private const double Exponent = 1.0 / 6;
		private const int RedDotSize = 7;
		private readonly Font _font = Fonts.GetFont(FontSize);
		private readonly Font _numbersFont = Fonts.GetFont(FontSize - 2);
		private readonly Bitmap _verticalLabelImage = Fonts.GetVerticalLabel(Lang.HH_Reports_Stations_Depth + " (" + Measurements.FractionPercent.DisplayUnit.Abbreviation + ")", FontSize, FontStyle.Regular, Theme.TextColor, Theme.Background);
		private readonly Station _station;
		private readonly double _minX;
		private readonly double _maxX;
		private readonly double[] _xGridLines;
		private readonly KeyValuePair<double, double>[] _pointMeasurements;
		private readonly KeyValuePair<double, double>[] _fitVelocities;
		private readonly bool _validGraph;

		public StationMeasurementsDistributionChart(Rectangle frame, Station station)
			: base(frame)
		{
			_station = station;

			// Without a mean velocity or any point measurement the constructor stops here, leaving
			// _validGraph false so nothing is drawn.
			if (double.IsNaN(station.Calculations.MeanVelocityInVertical.X) || !station.PointMeasurements.Any())
				return;

			// Key is depth as a percent of total depth and Value is velocity in the display unit;
			// both the fit and the drawing use these pairs.
			_pointMeasurements = station.PointMeasurements.Select(pm => new KeyValuePair<double, double>(pm.FractionalDepth*100, Measurements.WaterSpeed.ConvertToDisplayUnit(pm.Calculations.Velocity.X))).ToArray();
			double minX = _pointMeasurements.Min(pm => pm.Value);
			double maxX = _pointMeasurements.Max(pm => pm.Value);

			if (double.IsNaN(minX) || double.IsNaN(maxX))
				return;

			//exponent = 1/6
			double a = ComputeFit( _pointMeasurements);

			if (double.IsNaN(a))
				return;

			// Samples the fitted curve at heights 1 to 98 percent above the bed. Each key is
			// stored as depth (100 − height), so for a positive a the first entry is the deepest,
			// slowest point and the last is the shallowest, fastest one.
			_fitVelocities = Enumerable.Range(1, 98).Select(percentDepth => new KeyValuePair<double, double>(100 - percentDepth, a * Math.Pow(percentDepth, (double) 1/6))).ToArray();

			if (minX > _fitVelocities.First().Value)
				minX = _fitVelocities.First().Value;

			if (maxX < _fitVelocities.Last().Value)
				maxX = _fitVelocities.Last().Value;

			// Pads the range by a fifteenth of its width on each side, with a floor of .01 so a
			// single or flat set still gets a range; for example, 0.2–0.5 becomes 0.18–0.52.
			double width = Math.Max(maxX - minX, .01);
			minX = minX - width/15;
			maxX = maxX + width/15;

			ChartDisplayData chartDisplayData = new ChartDisplayData("",
				"",
				minX, maxX,
				0, 100,
				new ChartDisplayVariable[0], 6, 6);

			_minX = chartDisplayData.MinX;
			_maxX = chartDisplayData.MaxX;

			// Puts the axis ends before and after the chart's own grid lines, so the loop in
			// RenderToGraphics also draws both borders with their labels.
			_xGridLines = (new[] { _minX }).Concat(chartDisplayData.XGridLines).Concat(new[] { _maxX }).ToArray();

			_validGraph = true;
		}

		public override void RenderToGraphics(GraphicsX graphics, Point offset)
		{
			if (!_validGraph)
				return;

			if (_station == null)
				return;

			Point di = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);

			SolidBrush brush = new SolidBrush(Theme.TextColor);

			int y0 = di.Y;
			// Leaves 2·FontSize+2 px on the left for the rotated depth label; yZero sits
			// FontSize+10 px above the bottom to make room for the velocity caption.
			int xZero = di.X + (2 * FontSize + 2);
			int yZero = di.Y + Frame.Height - (FontSize + 10);

			int width = Frame.Width - (xZero - di.X) - (2 * FontSize + 10);
			int height = yZero - y0 - (2 * FontSize + 1);
			// y0Percent is the top of the plot, where depth 0 % is drawn; depth grows downward to
			// yZero.
			int y0Percent = yZero - height;

			graphics.GdiGraphics.DrawImage(_verticalLabelImage, di.X + FontSize - _verticalLabelImage.Width / 2,
				di.Y + Frame.Height / 2 - _verticalLabelImage.Height/2);

			UIUtilities.DrawCenteredString(graphics.GdiGraphics, Lang.SS_Measurements_WaterVelocity + " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")", _font, brush, new Point(di.X + Frame.Width/2, di.Y + Frame.Height - (FontSize-2)));

			double multiplierX = width / (_maxX - _minX);
			float multiplierY = height / 100f;

			Pen gridPen = new Pen(Theme.ChartGridlinesColor) { DashStyle = DashStyle.Dash };
			Pen axisPen = new Pen(Theme.ChartAxisColor);

			foreach (double xGridLine in _xGridLines)
			{
				double x = xGridLine;
				int xx = xZero + (int)((x - _minX) * multiplierX);

				//vertical grid lines crossing xaxis
				graphics.GdiGraphics.DrawLine(x == _minX || x == _maxX ? axisPen : gridPen, xx, yZero, xx, y0Percent);
				// Value labels sit just above the top edge of the plot, not under the bottom axis.
				UIUtilities.DrawCenteredString(graphics.GdiGraphics, x.ToString(NumberFormatInfo.InvariantInfo), _numbersFont, brush, new Point(xx, y0Percent + 2 - FontSize));
			}

			for (int percentDepth = 0; percentDepth <= 100; percentDepth += 20)
			{
				int py0 = y0Percent + (int)(percentDepth * multiplierY);

				//horizontal grid lines
				graphics.GdiGraphics.DrawLine(percentDepth % 100 == 0 ? axisPen : gridPen, xZero + 1, py0, xZero + width - 1, py0);
				// Depth labels go to the right of the plot; the 0 and 100 lines use the axis pen.
				UIUtilities.DrawCenteredString(graphics.GdiGraphics, percentDepth.ToString(NumberFormatInfo.InvariantInfo), _numbersFont, brush, new Point(xZero + width + FontSize + 8, py0));
			}

			// ReSharper disable AccessToForEachVariableInClosure
			Point[] points = _fitVelocities.Select(fv => new Point(xZero + (int)((fv.Value - _minX) * multiplierX), y0Percent + (int)(fv.Key * multiplierY))).ToArray();

			// Connects the sampled fit points with straight segments; x is truncated here, while
			// the squares below are rounded.
			graphics.DrawLines(Theme.TextColor, points);

			foreach (KeyValuePair<double, double> pm in _pointMeasurements)
			{
				int xx = (int)Math.Round(xZero + (width * (pm.Value - _minX) / (_maxX - _minX)));
				int yy = (int)Math.Round((y0Percent + (pm.Key / 100 * height)));
				// Each measurement is a RedDotSize-pixel square centred on its (velocity, depth)
				// position.
				graphics.GdiGraphics.FillRectangle(new SolidBrush(Color.Red), xx - RedDotSize/2, yy - RedDotSize/2, RedDotSize, RedDotSize);
			}
			// ReSharper restore AccessToForEachVariableInClosure
		}

		/// <summary>
		/// Estimates the coefficient a of v = a·(100 − depth)^(1/6). Each measurement gives its own
		/// a. Values that come out NaN or infinite, as at 100 % depth where the base is 0, are
		/// dropped, and NaN is returned when none remain. The smallest and largest per-point a
		/// bound the search done by ComputeFitRefine.
		/// </summary>
		private static double ComputeFit(KeyValuePair<double, double>[] pointMeasurements)
		{
			double[] as0 = pointMeasurements.Select(pm => pm.Value / Math.Pow(100 - pm.Key, Exponent)).Where(a => !double.IsNaN(a) && !double.IsInfinity(a)).ToArray();
			if (as0.Length < 1)
				return double.NaN;

			double minA = as0.Min();
			double maxA = as0.Max();

			return ComputeFitRefine(pointMeasurements, minA, maxA);
		}

		/// <summary>
		/// Recursive interval search for the a whose summed signed residual is closest to zero.
		/// Each call tries seven evenly spaced values from minA to maxA and keeps the one with the
		/// lowest error, taking the first on ties. It then recurses on bestA ± 7/36 of the range,
		/// clipped to the current bounds. One step is 6/36 of the range, so the new interval spans
		/// the neighbouring samples and is at most 14/36 as wide. It therefore shrinks until it is
		/// below .001, and then the midpoint is returned. Example: bounds 0 and 1 with best 0.5
		/// give next bounds 0.3056 and 0.6944.
		/// </summary>
		private static double ComputeFitRefine(KeyValuePair<double, double>[] pointMeasurements, double minA, double maxA)
		{
			double range = Math.Abs(maxA - minA);
			if (double.IsNaN(range) || double.IsInfinity(range))
				return double.NaN;

			if (range < .001)
				return (minA + maxA) / 2;

			double bestA = minA;
			double bestTotalError = double.NaN;

			// The .001 slack lets the accumulated 1/6 steps still reach percent = 1, so maxA
			// itself is tried.
			for (double percent = 0; percent <= 1 + 0.001; percent += 1 / 6.0)
			{
				double a = minA + percent * range;

				// ReSharper disable AccessToForEachVariableInClosure
				double totalError = Math.Abs(pointMeasurements.Sum(pm => pm.Value - a * Math.Pow(100 - pm.Key, Exponent)));
				// ReSharper restore AccessToForEachVariableInClosure

				if (double.IsNaN(bestTotalError) || bestTotalError > totalError)
				{
					bestTotalError = totalError;
					bestA = a;
				}
			}

			minA = Math.Max(minA, bestA - range * 7 / 36.0);
			maxA = Math.Min(maxA, bestA + range * 7 / 36.0);

			return ComputeFitRefine(pointMeasurements, minA, maxA);
		}
	}
}
