// Stand-in for DynamicDataDisplay's axes, tick providers and label providers. The axes
// keep their settings (placement, ticks provider, label formatter,
// conversions) and draw their tick labels from the plotter's visible range.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public enum AxisPlacement
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public struct Range<T>
    {
        public Range(T min, T max)
            : this()
        {
            Min = min;
            Max = max;
        }

        public T Min { get; set; }
        public T Max { get; set; }
    }

    public interface ITicksInfo<T>
    {
        T[] Ticks { get; }
        double[] TickSizes { get; }
        object Info { get; }
    }

    public interface ITicksProvider<T>
    {
        ITicksInfo<T> GetTicks(Range<T> range, int ticksCount);
        int DecreaseTickCount(int ticksCount);
        int IncreaseTickCount(int ticksCount);
        ITicksProvider<T> MinorProvider { get; }
        ITicksProvider<T> MajorProvider { get; }
        event EventHandler Changed;
    }

    /// <summary>
    /// In this stub AxisControl only holds the ticks provider and raises Changed when it is set.
    /// DynamicDataDisplay's AxisControl is the control that lays out and draws the ticks and
    /// labels.
    /// </summary>
    public sealed class AxisControl<T>
    {
        private ITicksProvider<T> _ticksProvider;

        public ITicksProvider<T> TicksProvider
        {
            get { return _ticksProvider; }
            set
            {
                _ticksProvider = value;
                var handler = Changed;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        internal event EventHandler Changed;
    }

    public sealed class LabelProvider<T>
    {
        public Func<LabelTickInfo<T>, string> CustomFormatter { get; set; }

        public void SetCustomFormatter(Func<LabelTickInfo<T>, string> formatter)
        {
            CustomFormatter = formatter;
        }

        public string GetLabel(LabelTickInfo<T> info)
        {
            return CustomFormatter != null ? CustomFormatter(info) : Convert.ToString(info.Tick, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// The base of all axes: placed on one side of the plot area.
    /// </summary>
    public abstract class GeneralAxis : ContentControl, IPlotterElement
    {
        private Plotter _plotter;

        protected GeneralAxis()
        {
            Content = new Canvas { ClipToBounds = false };
            AxisControl = new AxisControl<double>();
            AxisControl.Changed += (s, e) => Redraw();
        }

        public AxisControl<double> AxisControl { get; private set; }

        public AxisPlacement Placement { get; set; }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            var plotter2D = plotter as Plotter2D;
            if (plotter2D != null) plotter2D.Viewport.PropertyChanged += ViewportChanged;
            if (IsVertical) Width = double.IsNaN(Width) ? 45 : Width; else Height = double.IsNaN(Height) ? 22 : Height;
            Redraw();
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            var plotter2D = plotter as Plotter2D;
            if (plotter2D != null) plotter2D.Viewport.PropertyChanged -= ViewportChanged;
            _plotter = null;
        }

        protected bool IsVertical
        {
            get { return Placement == AxisPlacement.Left || Placement == AxisPlacement.Right; }
        }

        private void ViewportChanged(object sender, EventArgs e)
        {
            Redraw();
        }

        /// <summary>
        /// Draws the tick labels for the visible range.
        /// </summary>
        protected void Redraw()
        {
            var canvas = Content as Canvas;
            var plotter2D = _plotter as Plotter2D;
            if (canvas == null || plotter2D == null) return;
            // Only text labels are placed here, with no tick marks. DynamicDataDisplay's axes also
            // draw tick marks.
            canvas.Children.Clear();
            var visible = plotter2D.Visible;
            var output = plotter2D.Viewport.Output;
            if (visible.IsEmpty || output.Width <= 0 || output.Height <= 0) return;
            double min = IsVertical ? visible.YMin : visible.XMin;
            double max = IsVertical ? visible.YMax : visible.XMax;
            foreach (var tick in GetTickLabels(min, max))
            {
                var label = new TextBlock { Text = tick.Value, FontSize = 10 };
                double fraction = (tick.Key - min) / (max - min);
                if (IsVertical)
                {
                    Canvas.SetTop(label, output.Height * (1 - fraction) - 7);
                    Canvas.SetLeft(label, 2);
                }
                else
                {
                    Canvas.SetLeft(label, output.Width * fraction);
                    Canvas.SetTop(label, 2);
                }
                canvas.Children.Add(label);
            }
        }

        protected abstract System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<double, string>> GetTickLabels(double min, double max);
    }

    public class NumericAxis : GeneralAxis
    {
        public NumericAxis()
        {
            LabelProvider = new LabelProvider<double>();
            ConvertFromDouble = value => value;
            ConvertToDouble = value => value;
        }

        public LabelProvider<double> LabelProvider { get; private set; }

        public Func<double, double> ConvertFromDouble { get; set; }

        public Func<double, double> ConvertToDouble { get; set; }

        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<double, string>> GetTickLabels(double min, double max)
        {
            var provider = AxisControl.TicksProvider;
            if (provider == null || !(max > min)) yield break;
            // This stub asks for ten ticks once and never calls DecreaseTickCount or
            // IncreaseTickCount. DynamicDataDisplay's axis changes the count to fit the space.
            var ticks = provider.GetTicks(new Range<double>(ConvertFromDouble(min), ConvertFromDouble(max)), 10);
            if (ticks == null || ticks.Ticks == null) yield break;
            for (int i = 0; i < ticks.Ticks.Length; i++)
            {
                var info = new LabelTickInfo<double> { Tick = ticks.Ticks[i], Info = ticks.Info, Index = i };
                yield return new System.Collections.Generic.KeyValuePair<double, string>(ConvertToDouble(ticks.Ticks[i]), LabelProvider.GetLabel(info));
            }
        }
    }

    public class VerticalAxis : NumericAxis
    {
        public VerticalAxis()
        {
            Placement = AxisPlacement.Left;
        }
    }

    public class HorizontalAxis : NumericAxis
    {
        public HorizontalAxis()
        {
            Placement = AxisPlacement.Bottom;
        }
    }

    /// <summary>
    /// A horizontal axis whose doubles stand for dates, by a linear conversion.
    /// </summary>
    public class HorizontalDateTimeAxis : GeneralAxis
    {
        private double _minDouble;
        private DateTime _minDate = DateTime.MinValue;
        private double _maxDouble = 1;
        private DateTime _maxDate = DateTime.MaxValue;

        public HorizontalDateTimeAxis()
        {
            Placement = AxisPlacement.Bottom;
        }

        public void SetConversion(double min, DateTime minValue, double max, DateTime maxValue)
        {
            _minDouble = min;
            _minDate = minValue;
            _maxDouble = max;
            _maxDate = maxValue;
            Redraw();
        }

        public DateTime ConvertFromDouble(double value)
        {
            double ratio = (value - _minDouble) / (_maxDouble - _minDouble);
            double ticks = _minDate.Ticks + ratio * (_maxDate.Ticks - _minDate.Ticks);
            ticks = Math.Max(DateTime.MinValue.Ticks, Math.Min(DateTime.MaxValue.Ticks, ticks));
            return new DateTime((long)ticks);
        }

        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<double, string>> GetTickLabels(double min, double max)
        {
            if (!(max > min)) yield break;
            // This stub labels five evenly spaced points, min to max, in the "g" date format.
            // DynamicDataDisplay's date axis picks its ticks with a date ticks provider.
            for (int i = 0; i <= 4; i++)
            {
                double value = min + (max - min) * i / 4;
                yield return new System.Collections.Generic.KeyValuePair<double, string>(value, ConvertFromDouble(value).ToString("g", CultureInfo.CurrentCulture));
            }
        }
    }

    /// <summary>
    /// The grid lines behind the graphs; keeps which ticks it should draw.
    /// </summary>
    public class AxisGrid : FrameworkElement, IPlotterElement
    {
        private Plotter _plotter;

        /// <summary>
        /// This stub has no rendering, so it draws nothing. DynamicDataDisplay's AxisGrid draws
        /// grid lines at the axes' ticks.
        /// </summary>
        public AxisGrid()
        {
            DrawHorizontalTicks = true;
            DrawVerticalTicks = true;
            DrawHorizontalMinorTicks = true;
            DrawVerticalMinorTicks = true;
            IsHitTestVisible = false;
        }

        public bool DrawHorizontalTicks { get; set; }
        public bool DrawVerticalTicks { get; set; }
        public bool DrawHorizontalMinorTicks { get; set; }
        public bool DrawVerticalMinorTicks { get; set; }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            _plotter = null;
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    public class LabelTickInfo<T>
    {
        public T Tick { get; set; }
        public object Info { get; set; }
        public int Index { get; set; }
    }
}
