/*
 * Five message box icon choices; CustomOrNone is 0, the default.
 */
namespace TalteVan.Clients.Wpf.Controls.MessageBox
{
    public enum MessageBoxIcon
    {
        CustomOrNone,
        Information,
        Question,
        Warning,
        Error
    }
}
