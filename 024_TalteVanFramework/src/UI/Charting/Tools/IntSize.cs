using TalteVan.Globals.Tools;

namespace TalteVan.Framework.UI.Charting.Tools
{
    /// <summary>
    /// A size in whole pixels.
    /// </summary>
    [Immutable]
    public struct IntSize
    {
        public IntSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Equal to default(IntSize), since both fields default to 0.
        /// </summary>
        public static readonly IntSize Zero = new IntSize(0, 0);

        public int Width { get; }

        public int Height { get; }
    }
}
