/*
 * Which side of a chart the vertical axis is placed on.
 */
namespace TalteVan.Framework.UI.Charting.Frame
{
    public enum VerticalAxisSide { Left, Right }
}
