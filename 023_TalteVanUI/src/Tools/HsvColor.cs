namespace TalteVan.UI.Tools
{
    /// <summary>
    /// Color representation in HSV color space (also known as HSB)
    /// </summary>
    public class HsvColor
    {
        /// <summary>
        /// Hue (0 - 360 degrees)
        /// </summary>
        public double Hue { get; private set; }

        /// <summary>
        /// Saturation (0 - 1 relative)
        /// </summary>
        public double Saturation { get; private set; }

        /// <summary>
        /// Value (0 - 1 relative)
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// The values are stored as given. Hue, saturation and value are not range-checked against
        /// the documented bounds.
        /// </summary>
        public HsvColor(double hue, double saturation, double value)
        {
            Hue = hue;
            Saturation = saturation;
            Value = value;
        }
    }
}
