/*
 * Extension method that maps a ProfileDataExport value to its localized text, such as good cells
 * only or all cells. Values without a case fall back to their enum name.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class ProfileDataExportTranslator
    {
        public static string Translate(this ProfileDataExport enumValue)
        {
            switch (enumValue)
            {
                case ProfileDataExport.GoodCellsOnly:
                    return Globals.Localization.Lang.Enum_ProfileDataExport_GoodCellsOnly;
                case ProfileDataExport.AllCells:
                    return Globals.Localization.Lang.Enum_ProfileDataExport_AllCells;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
