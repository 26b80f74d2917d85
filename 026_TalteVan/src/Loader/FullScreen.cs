using System.Windows.Forms;

namespace TalteVan.UI.Tools
{
    /// <summary>
    /// Shows a form of the device programs (the loader's recovery screen, the board test) over the
    /// whole screen, without a border. The size is set at once, so callers can lay out controls
    /// from Width right after the call.
    /// </summary>
    public static class FullScreen
    {
        public static void StartFullScreen(Form form)
        {
            form.FormBorderStyle = FormBorderStyle.None;
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = Screen.PrimaryScreen.Bounds;
        }
    }
}
