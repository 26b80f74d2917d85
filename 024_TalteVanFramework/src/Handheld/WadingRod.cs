/*
 * Wading rod and depth-reference kinds; Unknown is the zero default.
 */
namespace TalteVan.Framework.Handheld
{
    public enum WadingRod
    {
        Unknown,
        TopSetting,
        Universal,
        Ice,
        Handheld,
        Telescoping,
        Telescoping4m,
        DepthFromTop,
        DepthFromBottom
    }
}
