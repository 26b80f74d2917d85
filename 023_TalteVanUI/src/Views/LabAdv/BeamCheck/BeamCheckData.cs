using System.Windows;

namespace TalteVan.UI.Views.LabAdv.BeamCheck
{
    /// <summary>
    /// Encapsulates data required to plot a series on a beam plot.
    /// </summary>
    public class BeamCheckData
    {
        /// <summary>
        /// Values are set only here, because the setters are private. Points keeps the caller's
        /// array, so later changes to that array show through.
        /// </summary>
        public BeamCheckData(Point[][] points, double peakPosition, Rect frame)
        {
            this.Points = points;
            this.PeakPosition = peakPosition;
            this.Frame = frame;
        }

        /// <summary>
        /// Array of arrays of points to draw.
        /// </summary>
        public Point[][] Points { get; private set; }
        /// <summary>
        /// Position of the beam peak.
        /// </summary>
        public double PeakPosition { get; private set; }
        /// <summary>
        /// Frame encapsulating the beam check.
        /// </summary>
        public Rect Frame { get; private set; }
    }
}
