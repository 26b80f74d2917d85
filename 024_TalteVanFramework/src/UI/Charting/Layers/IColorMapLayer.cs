using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Units;
using System;

namespace TalteVan.Framework.UI.Charting.Layers
{
    /// <summary>
    /// Interface for color map layers.
    /// </summary>
    public interface IColorMapLayer
    {
        /// <summary>
        /// Gets the units measurement of this color map layer.
        /// </summary>
        Measurement UnitsMeasurement { get; }

        /// <summary>
        /// Returns the cell range for this color map layer; used to find the extents of the color map.
        /// </summary>
        Range GetCellRange();
    }
}
