/*
 * Draws a round memory gauge: a fixed red backdrop circle, with a pie slice on top whose sweep
 * matches the PercentFree dependency property. The constructor and every change to PercentFree
 * call UpdateChart. UpdateChart rebuilds both shapes from Width and Height and picks the slice
 * color by threshold.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace Talrarel.Ctd.UserControls.Devices
{
	/// <summary>
	/// Interaction logic for MemoryIndicatorControl.xaml
	/// </summary>
	public sealed partial class MemoryIndicatorControl
	{
		public MemoryIndicatorControl()
		{
			InitializeComponent();

			UpdateChart();
		}

		private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var u = d as MemoryIndicatorControl;
			if (u == null)
			{
				return;
			}

			u.UpdateChart();
		}

		/// <summary>
		/// The default of -1 means no reading: UpdateChart removes the slice and still sets the
		/// full-memory brush.
		/// </summary>
		private static readonly DependencyProperty PercentFreeProperty =
			DependencyProperty.Register("PercentFree", typeof(int), typeof(MemoryIndicatorControl),
				new PropertyMetadata(-1, PropertyChangedCallback));

		public int PercentFree
		{
			get { return (int)GetValue(PercentFreeProperty); }
			set { SetValue(PercentFreeProperty, value); }
		}

		private void UpdateChart()
		{
			var p = (double)PercentFree;

			// For example, 25 percent gives 90 degrees, or pi/2 radians.
			var angle0 = p / 100 * 360; // Angle is in degrees
			var radians = angle0 * Math.PI / 180; // Angle must be in radians

			// These halves are the center coordinates, and the smaller one limits both circle
			// sizes.
			var radius = Width / 2;
			var height = Height / 2;

			// The red red circle

			var scale = 0.75 * (radius < height ? radius : height);
			_redPie.Data = new EllipseGeometry(new Point(radius, height), scale, scale);

			// The green circle

			scale = 0.85 * (radius < height ? radius : height);

			const string format = "R";
			var cultureInfo = CultureInfo.InvariantCulture;

			if (p < 0)
			{
				_greenPie.Data = null;
			}
			else if (p > 99)
			{
				_greenPie.Data = new EllipseGeometry(new Point(radius, height), scale, scale);
			}
			else
			{
				// The arc's end point starts at the left edge for 0 degrees; for 25 percent it
				// lands directly below the center.
				var p0 = new Point(radius - scale * Math.Cos(radians), height + scale * Math.Sin(radians));

				// The path runs from the center to the left edge, arcs to p0, and returns to the
				// center. Invariant "R" formatting keeps dot decimals, so Geometry.Parse reads the
				// numbers the same under any culture.
				var s1 =
					" M " + radius.ToString(format, cultureInfo) + "," + height.ToString(format, cultureInfo) +
					" H " + (radius - scale).ToString(format, cultureInfo) +
					" A " + scale.ToString(format, cultureInfo) + "," + scale.ToString(format, cultureInfo) +
					" " + angle0.ToString(format, cultureInfo) + // Angle in degrees
					" " + (angle0 < 180 ? 0 : 1) + // IsSmallAngle (0 = false, 1 = true)
					" 0 " + // ClockwiseDirection (0 = counterclockwise)
					p0.X.ToString(format, cultureInfo) + "," + p0.Y.ToString(format, cultureInfo) +
					" L " + radius.ToString(format, cultureInfo) + "," + height.ToString(format, cultureInfo);

				_greenPie.Data = Geometry.Parse(s1);
			}

			// Below 12.5 percent the slice is red, below 25 it is yellow, and otherwise it is
			// green.
			if (p < 100/8.0)
			{
				_greenPie.Fill = _memoryFullBrush;
			}
			else if (p < 100/4.0)
			{
				_greenPie.Fill = _memoryLowBrush;
			}
			else
			{
				_greenPie.Fill = _memoryOkBrush;
			}
		}

		private readonly Brush _memoryFullBrush = new SolidColorBrush(Color.FromRgb(225, 50, 50));
		private readonly Brush _memoryLowBrush = new SolidColorBrush(Color.FromRgb(225, 225, 50));
		private readonly Brush _memoryOkBrush = new SolidColorBrush(Color.FromRgb(50, 225, 50));
	}
}
