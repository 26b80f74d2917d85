/*
 * Extension method that maps an IqType value to its localized text. Values without a case fall
 * back to their enum name from ToString.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class IqTypeTranslator
    {
        public static string Translate(this IqType enumValue)
        {
            switch (enumValue)
            {
                case IqType.OpenChannel:
                    return Globals.Localization.Lang.Enum_IqType_OpenChannel;
                case IqType.Pipe:
                    return Globals.Localization.Lang.Enum_IqType_Pipe;
                case IqType.SL3000:
                    return Globals.Localization.Lang.Enum_IqType_SL3000;
                case IqType.SL1500:
                    return Globals.Localization.Lang.Enum_IqType_SL1500;
                case IqType.SL500:
                    return Globals.Localization.Lang.Enum_IqType_SL500;
                case IqType.Unknown:
                    // Unknown uses the shared common text, not an entry keyed by this enum, so
                    // changing that common text changes this label too.
                    return Globals.Localization.Lang.Common_Unknown;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
