/*
 * Message box button choices, from None and single buttons such as Ok or Delete to the combined
 * ContinueRedo.
 */
using TalteVan.UI.Tools;
using TalteVan.Framework.Device;
using System.Windows.Forms;
using TalteVan.UI.Controls;

namespace TalteVan.UI.FormsX
{
    public enum MessageBoxButtonType
    {
        None,
        Ok,
        Cancel,
        Close,
        Yes,
        No,
        Delete,
        Continue,
        Redo,
        NoSelected,
        ContinueRedo
    }
}
