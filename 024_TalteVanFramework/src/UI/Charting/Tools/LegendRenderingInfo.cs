/*
 * Carries the measured layout of one legend entry: its layer, item index, label width, symbol or
 * data width and row height.
 */
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Layers;

namespace TalteVan.Framework.UI.Charting.Tools
{
    public class LegendRenderingInfo
    {
        /// <summary>
        /// The double values are cast to int, which truncates toward zero, so a width of 12.9
        /// becomes 12.
        /// </summary>
        public LegendRenderingInfo(LayerBase layer, int itemIndex, double labelWidth, double dataWidth, double height) : this(layer, itemIndex, (int)labelWidth, (int)dataWidth, (int)height)
        { 
            
        }

        public LegendRenderingInfo(LayerBase layer, int itemIndex, int labelWidth, int dataWidth, int height)
        {
            Layer = layer;
            ItemIndex = itemIndex;
            LabelWidth = labelWidth;
            DataWidth = dataWidth;
            Height = height;
        }

        public LayerBase Layer { get; }
        public int ItemIndex { get; }
        public int LabelWidth { get; }
        public int DataWidth { get; }
        public int Height { get; }
    }
}
