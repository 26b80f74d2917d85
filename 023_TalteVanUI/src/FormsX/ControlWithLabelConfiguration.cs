/*
 * Three label placements: left, top aligned to the left, and top centred.
 */
namespace TalteVan.UI.FormsX
{
    public enum ControlWithLabelConfiguration
    {
        Left,
        TopAlignedToLeft,
        TopCentered
    }
}
