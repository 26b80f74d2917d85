/*
 * Gives each ScanBaudRatesBelow57600 option its localized display text, taken from the shared
 * language resources when the method is called.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="ScanBaudRatesBelow57600"/> enumeration.
    /// </summary>
    public static class ScanBaudRatesBelow57600Translator
    {
        public static string Translate(this ScanBaudRatesBelow57600 enumValue)
        {
            switch (enumValue)
            {
                case ScanBaudRatesBelow57600.Always:
                    return Globals.Localization.Lang.Enum_ScanBaudRatesBelow57600_Always;
                case ScanBaudRatesBelow57600.AskIfNoDevicesFound:
                    return Globals.Localization.Lang.Enum_ScanBaudRatesBelow57600_Askifnodevicesfound;
                case ScanBaudRatesBelow57600.Never:
                    return Globals.Localization.Lang.Enum_ScanBaudRatesBelow57600_Never;
            }
            // Values without a case return their enum name or number rather than throwing.
            return enumValue.ToString();
        }
    }
}
