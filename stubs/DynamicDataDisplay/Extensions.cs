// Stand-in for DynamicDataDisplay: conversions and rectangle helpers
// its callers use.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public static class ViewportExtensions
    {
        public static Point ScreenToViewport(this CoordinateTransform transform, Point screenPoint)
        {
            return screenPoint.ScreenToViewport(transform);
        }

        public static bool Contains(this DataRect rect, double x, double y)
        {
            return rect.Contains(new Point(x, y));
        }

        /// <summary>The rectangle made ratio times smaller around its centre.</summary>
        public static DataRect ZoomInToCenter(this DataRect rect, double ratio)
        {
            return rect.ZoomOutFromCenter(1 / ratio);
        }
    }
}

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>Tells which viewport property changed and its new value.</summary>
    public sealed class ExtendedPropertyChangedEventArgs : System.EventArgs
    {
        public ExtendedPropertyChangedEventArgs(string propertyName, object newValue)
        {
            PropertyName = propertyName;
            NewValue = newValue;
        }

        public string PropertyName { get; private set; }
        public object NewValue { get; private set; }
    }
}
