/*
 * Turns a message box button type into its localized caption from the Lang resources.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.FormsX
{
    public static class DischargeModeLocationOriginExtensions
    {
        public static string Translate(this MessageBoxButtonType enumValue)
        {
            switch (enumValue)
            {
                case MessageBoxButtonType.Ok: return Lang.SS_Common_Ok;
                case MessageBoxButtonType.Cancel: return Lang.SS_Common_Cancel;
                case MessageBoxButtonType.Close: return Lang.SS_Common_Close;
                case MessageBoxButtonType.Yes: return Lang.SS_Common_Yes;
                case MessageBoxButtonType.No: return Lang.SS_Common_No;
                case MessageBoxButtonType.Delete: return Lang.SS_Common_Delete;
                case MessageBoxButtonType.Continue: return Lang.SS_Common_Continue;
                case MessageBoxButtonType.Redo: return Lang.SS_Common_Redo;
                // Any button type without a case here goes to GlobalUtilities.DefaultTranslate
                // rather than throwing, so an enum value that has no case still gets some caption.
                default: return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }
    }
}
