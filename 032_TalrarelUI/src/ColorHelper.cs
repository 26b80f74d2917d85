namespace Talrarel.UI {
    using System.Windows.Media;

    /// <summary>
    /// Converts WPF colours for drawing with GDI+.
    /// </summary>
    public static class ColorHelper {
        /// <summary>
        /// The colour as a 32-bit ARGB value, as System.Drawing.Color.FromArgb takes it.
        /// </summary>
        public static int ToArgb(this Color color) {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }
    }
}
