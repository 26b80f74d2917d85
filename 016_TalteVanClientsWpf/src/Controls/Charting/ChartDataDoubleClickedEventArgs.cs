using System;

namespace TalteVan.Clients.Wpf.Controls.Charting
{
    /// <summary>
    /// Where in the data a chart was double-clicked: X on the horizontal axis, and Y on the left
    /// and on the right vertical axis.
    /// </summary>
    public class ChartDataDoubleClickedEventArgs : EventArgs
    {
        public ChartDataDoubleClickedEventArgs(double x, double yLeft, double yRight)
        {
            X = x;
            YLeft = yLeft;
            YRight = yRight;
        }

        public double X { get; }
        public double YLeft { get; }
        public double YRight { get; }
    }
}
