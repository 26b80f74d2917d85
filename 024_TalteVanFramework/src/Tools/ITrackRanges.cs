/*
 * Contract for updating min and max values held by the caller, or resetting them.
 */
namespace TalteVan.Framework.Tools
{
    public interface ITrackRanges<T>
    {
        void UpdateRanges(ref T min, ref T max);
        void ClearRanges(out T min, out T max);
    }
}
