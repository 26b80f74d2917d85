// Stand-in for the WPF Toolkit's data visualization charts: a chart
// holding axes and series; it draws each line series as a polyline scaled to the data range (or to
// the axes' fixed Minimum/Maximum), with the series' polyline style and data point background.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface ISeriesHost
    {
        ObservableCollection<ISeries> Series { get; }
    }

    public interface ISeries
    {
        ISeriesHost SeriesHost { get; set; }
    }

    public interface IAxis
    {
        AxisOrientation Orientation { get; set; }
    }

    public enum AxisOrientation
    {
        None,
        X,
        Y
    }

    public class Chart : Control, ISeriesHost
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Chart), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty LegendProperty =
            DependencyProperty.Register("Legend", typeof(object), typeof(Chart));

        public Chart()
        {
            Series = new ObservableCollection<ISeries>();
            Axes = new Collection<IAxis>();
            Series.CollectionChanged += (sender, args) =>
            {
                if (args.NewItems != null)
                    foreach (ISeries series in args.NewItems)
                    {
                        series.SeriesHost = this;
                        // As logical children the series take the chart's data context, so their
                        // items can be bound.
                        if (series is FrameworkElement element && element.Parent == null)
                            AddLogicalChild(element);
                    }
                InvalidateVisual();
            };
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public object Legend
        {
            get { return GetValue(LegendProperty); }
            set { SetValue(LegendProperty, value); }
        }

        public ObservableCollection<ISeries> Series { get; }

        public Collection<IAxis> Axes { get; set; }

        /// <summary>
        /// Only the background and each line series' segments are drawn here; no title, legend,
        /// axes, tick labels or data point markers appear, unlike the toolkit's chart, which shows
        /// them.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var area = new Rect(new Size(ActualWidth, ActualHeight));
            if (area.Width <= 0 || area.Height <= 0)
                return;
            if (Background != null)
                drawingContext.DrawRectangle(Background, null, area);

            // Series other than LineSeries, such as AreaSeries, draw nothing in this stub, unlike
            // the toolkit, where an area series fills the region under its line.
            var lines = Series.OfType<LineSeries>().Select(s => new { Series = s, Points = s.GetPoints().ToList() }).Where(l => l.Points.Count > 0).ToList();
            if (lines.Count == 0)
                return;
            var all = lines.SelectMany(l => l.Points).ToList();
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
            double minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            // Fixed axis limits win over the data range.
            foreach (var axis in Axes.OfType<RangeAxis>())
            {
                bool vertical = axis.Orientation == AxisOrientation.Y || (axis.Orientation == AxisOrientation.None && axis is LinearAxis);
                if (vertical)
                {
                    minY = axis.Minimum ?? minY;
                    maxY = axis.Maximum ?? maxY;
                }
                else
                {
                    minX = axis.Minimum ?? minX;
                    maxX = axis.Maximum ?? maxX;
                }
            }
            double spanX = maxX - minX == 0 ? 1 : maxX - minX;
            double spanY = maxY - minY == 0 ? 1 : maxY - minY;
            var plot = new Rect(area.Left + 4, area.Top + 4, Math.Max(0, area.Width - 8), Math.Max(0, area.Height - 8));

            foreach (var line in lines)
            {
                var stroke = line.Series.GetStyleValue(line.Series.PolylineStyle, Shape.StrokeProperty) as Brush
                             ?? line.Series.GetStyleValue(line.Series.DataPointStyle, Control.BackgroundProperty) as Brush
                             ?? line.Series.Background ?? Brushes.Black;
                var thickness = line.Series.GetStyleValue(line.Series.PolylineStyle, Shape.StrokeThicknessProperty) as double? ?? 1.0;
                var opacity = line.Series.GetStyleValue(line.Series.PolylineStyle, UIElement.OpacityProperty) as double? ?? 1.0;
                if (opacity <= 0)
                    continue;
                var pen = new Pen(stroke, thickness);
                var points = line.Points.Select(p =>
                {
                    double x = (p.X - minX) / spanX;
                    if (line.Series.FlowDirection == FlowDirection.RightToLeft)
                        x = 1 - x;
                    return new Point(plot.Left + x * plot.Width, plot.Bottom - (p.Y - minY) / spanY * plot.Height);
                }).ToList();
                for (int i = 1; i < points.Count; i++)
                    drawingContext.DrawLine(pen, points[i - 1], points[i]);
            }
        }
    }

    public abstract class Series : Control, ISeries
    {
        public ISeriesHost SeriesHost { get; set; }
    }

    public abstract class DataPointSeries : Series
    {
        // A dependency property, so a series can take its items from a binding; a new source
        // redraws the chart holding the series.
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataPointSeries),
                new PropertyMetadata(null, (d, e) => ((d as Series)?.SeriesHost as UIElement)?.InvalidateVisual()));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DependentValuePath { get; set; }

        public string IndependentValuePath { get; set; }

        public Style DataPointStyle { get; set; }

        /// <summary>
        /// The items as (independent, dependent) values read through the two value paths.
        /// </summary>
        internal IEnumerable<Point> GetPoints()
        {
            if (ItemsSource == null)
                yield break;
            foreach (var item in ItemsSource)
            {
                var x = ToDouble(ReadPath(item, IndependentValuePath));
                var y = ToDouble(ReadPath(item, DependentValuePath));
                if (!double.IsNaN(x) && !double.IsNaN(y))
                    yield return new Point(x, y);
            }
        }

        internal object GetStyleValue(Style style, DependencyProperty property)
        {
            for (; style != null; style = style.BasedOn)
            {
                var setter = style.Setters.OfType<Setter>().LastOrDefault(s => s.Property == property);
                if (setter != null)
                    return setter.Value;
            }
            return null;
        }

        private static object ReadPath(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
                return item;
            foreach (var name in path.Split('.'))
            {
                var property = item?.GetType().GetProperty(name);
                item = property?.GetValue(item, null);
            }
            return item;
        }

        private static double ToDouble(object value)
        {
            if (value is DateTime dateTime)
                return dateTime.ToOADate();
            try
            {
                return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException)
            {
                return double.NaN;
            }
        }
    }

    public class LineSeries : DataPointSeries
    {
        public Style PolylineStyle { get; set; }
    }

    public class AreaSeries : DataPointSeries
    {
    }

    /// <summary>
    /// Empty here, unlike the toolkit's data point, which holds its item's values and is shown as a
    /// marker on the series.
    /// </summary>
    public class DataPoint : Control
    {
    }

    public abstract class Axis : Control, IAxis
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(Axis));

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(AxisOrientation), typeof(Axis), new PropertyMetadata(AxisOrientation.None));

        public AxisOrientation Orientation
        {
            get { return (AxisOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public abstract class RangeAxis : Axis
    {
        public double? Minimum { get; set; }

        public double? Maximum { get; set; }

        public double? Interval { get; set; }
    }

    public class LinearAxis : RangeAxis
    {
        // The range in use: the fixed limits where they are set, none while the axis follows the
        // data.
        public double? ActualMinimum => Minimum;

        public double? ActualMaximum => Maximum;

        /// <summary>
        /// The interval is only the fixed value, null when unset, whereas the toolkit's axis
        /// computes one from its range when none is set.
        /// </summary>
        public double? ActualInterval => Interval;
    }

    public class DateTimeAxis : RangeAxis
    {
    }
}
