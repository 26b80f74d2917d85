/*
 * Turns each FlowInitializeVolume value into its display text for the current language, read from
 * the shared language resources each time it is called.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="FlowInitializeVolume"/> enumeration.
    /// </summary>
    public static class FlowInitializeVolumeTranslator
    {
        public static string Translate(this FlowInitializeVolume enumValue)
        {
            switch (enumValue)
            {
                case FlowInitializeVolume.Continuous:
                    return Globals.Localization.Lang.Enum_FlowInitializeVolume_Continuous;
                case FlowInitializeVolume.Initialize:
                    return Globals.Localization.Lang.Enum_FlowInitializeVolume_Initialize;
                case FlowInitializeVolume.Reset:
                    return Globals.Localization.Lang.Enum_FlowInitializeVolume_Reset;
            }
            // Any value without a case, such as an integer cast to the enum, returns the enum's
            // own ToString text (a name or a number) instead of throwing.
            return enumValue.ToString();
        }
    }
}
