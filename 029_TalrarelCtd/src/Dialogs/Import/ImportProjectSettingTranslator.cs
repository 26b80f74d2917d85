/*
 * Maps each ImportProjectSetting value to its localized display text from Lang, as an extension
 * method called on the enum value itself.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Dialogs.Import
{
    public static class ImportProjectSettingTranslator
    {
        public static string Translate(this ImportProjectSetting enumValue)
        {
            switch (enumValue)
            {
                case ImportProjectSetting.ImportProjectInformation:
                    return Lang.Dialogs_Import_ProjectSettings_ImportProjectInformation;
                case ImportProjectSetting.AssignToExistingProject:
                    return Lang.Dialogs_Import_ProjectSettings_AssignToExistingProject;
                case ImportProjectSetting.AssignToNewProject:
                    return Lang.Dialogs_Import_ProjectSettings_AssignToNewProject;
                // Any value without a case, such as an undefined cast integer, falls back to the
                // enum's name or number instead of throwing.
                default:
                    return enumValue.ToString();
            }
        }
    }
}
