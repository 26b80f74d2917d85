/*
 * Kinds of file selection change: selection cleared, a file selected, a file unselected.
 */
namespace Talrarel.Ctd.SharedModels.Files
{
    public enum FileSelectionChangeType
    {
        SelectionCleared,
        FileSelected,
        FileUnselected
    }
}
