using TalteVan.Globals.Tools;

namespace TalteVan.Framework.UI.Charting.Drawing
{
    /// <summary>
    /// A point in renderer (pixel) coordinates.
    /// </summary>
    [Immutable]
    public struct FloatPoint
    {
        public FloatPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }

        public float Y { get; }

        /// <summary>
        /// NaN in either coordinate makes the whole point undefined.
        /// </summary>
        public bool IsUndefined => float.IsNaN(X) || float.IsNaN(Y);
    }
}
