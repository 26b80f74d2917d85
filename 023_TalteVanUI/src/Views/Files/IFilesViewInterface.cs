/*
 * View contract with one call that opens a file from the toolbar.
 */
namespace TalteVan.UI.Views.Files
{
  public interface IFilesViewInterface
  {
    void OpenFileFromToolBar();
  }
}
