/*
 * Turns a DeletedFlagSetting value into display text by splitting its PascalCase member name into
 * separate words.
 */
using Talrarel.Globals;

namespace Talrarel.Ctd.Ribbon.Filter
{
    public static class DeletedFlagSettingTranslator
    {
        public static string Translate(this DeletedFlagSetting enumValue)
        {
            return CommonUtilities.ConvertPascalCaseToStringWithSpaces(enumValue.ToString());
        }
    }
}
