// Stand-in for DynamicDataDisplay's Viewport2D and coordinate transform: keeps
// the visible data rectangle, applies the restrictions to each change, and maps
// points between screen and data coordinates.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Microsoft.Research.DynamicDataDisplay
{
    public sealed class CoordinateTransform
    {
        public CoordinateTransform(DataRect visible, Rect output)
        {
            Visible = visible;
            Output = output;
        }

        public DataRect Visible { get; private set; }
        public Rect Output { get; private set; }

        public Point ScreenToData(Point screen)
        {
            double x = Visible.XMin + (screen.X - Output.Left) / Output.Width * Visible.Width;
            double y = Visible.YMin + (Output.Bottom - screen.Y) / Output.Height * Visible.Height;
            return new Point(x, y);
        }

        public Point DataToScreen(Point data)
        {
            double x = Output.Left + (data.X - Visible.XMin) / Visible.Width * Output.Width;
            double y = Output.Bottom - (data.Y - Visible.YMin) / Visible.Height * Output.Height;
            return new Point(x, y);
        }
    }

    public static class CoordinateTransformExtensions
    {
        public static Point ScreenToViewport(this Point point, CoordinateTransform transform)
        {
            return transform.ScreenToData(point);
        }

        public static Point ViewportToScreen(this Point point, CoordinateTransform transform)
        {
            return transform.DataToScreen(point);
        }

        /// <summary>
        /// ScreenToData and DataToScreen do the same as the Viewport forms in this stub, because it
        /// has no data transform. DynamicDataDisplay's CoordinateTransform applies its
        /// DataTransform between viewport and data coordinates.
        /// </summary>
        public static Point ScreenToData(this Point point, CoordinateTransform transform)
        {
            return transform.ScreenToData(point);
        }

        public static Point DataToScreen(this Point point, CoordinateTransform transform)
        {
            return transform.DataToScreen(point);
        }
    }

    public sealed class Viewport2D : DependencyObject
    {
        public static readonly DependencyProperty ContentBoundsProperty = DependencyProperty.RegisterAttached(
            "ContentBounds", typeof(DataRect), typeof(Viewport2D), new FrameworkPropertyMetadata(DataRect.Empty));

        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible", typeof(DataRect), typeof(Viewport2D), new FrameworkPropertyMetadata(new DataRect(0, 0, 1, 1), OnVisibleChanged, CoerceVisible));

        private readonly FrameworkElement _host;

        public Viewport2D(FrameworkElement host)
        {
            _host = host;
            Restrictions = new ObservableCollection<ViewportRestriction>();
            Restrictions.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (ViewportRestriction restriction in e.NewItems)
                    {
                        restriction.Changed += (sender, args) => CoerceValue(VisibleProperty);
                    }
                }
                CoerceValue(VisibleProperty);
            };
            _host.SizeChanged += (s, e) => RaisePropertyChanged("Output", Output);
        }

        public static DataRect GetContentBounds(DependencyObject obj)
        {
            return (DataRect)obj.GetValue(ContentBoundsProperty);
        }

        public static void SetContentBounds(DependencyObject obj, DataRect value)
        {
            obj.SetValue(ContentBoundsProperty, value);
        }

        public ObservableCollection<ViewportRestriction> Restrictions { get; private set; }

        public DataRect Visible
        {
            get { return (DataRect)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        public Rect Output
        {
            get { return new Rect(0, 0, _host.ActualWidth, _host.ActualHeight); }
        }

        public CoordinateTransform Transform
        {
            get { return new CoordinateTransform(Visible, Output); }
        }

        public event EventHandler<ExtendedPropertyChangedEventArgs> PropertyChanged;

        private DataRect _previousVisible = new DataRect(0, 0, 1, 1);

        private static object CoerceVisible(DependencyObject d, object value)
        {
            var viewport = (Viewport2D)d;
            var proposed = (DataRect)value;
            if (proposed.IsEmpty) return viewport._previousVisible;
            foreach (var restriction in viewport.Restrictions)
            {
                proposed = restriction.Apply(viewport._previousVisible, proposed, viewport);
            }
            return proposed;
        }

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewport = (Viewport2D)d;
            viewport._previousVisible = (DataRect)e.NewValue;
            viewport.RaisePropertyChanged("Visible", e.NewValue);
        }

        private void RaisePropertyChanged(string propertyName, object newValue)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new ExtendedPropertyChangedEventArgs(propertyName, newValue));
        }
    }
}
