/*
 * Gives each RealTimeOutputType value its localized display text, taken from the shared language
 * resources when the method is called.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="RealTimeOutputType"/> enumeration.
    /// </summary>
    public static class RealTimeOutputTypeTranslator
    {
        public static string Translate(this RealTimeOutputType enumValue)
        {
            switch (enumValue)
            {
                // Here the resource key names describe the output rather than echo the member
                // name: Ycp maps to the binary-output text and Rs232 to the ASCII output text.
                case RealTimeOutputType.Ycp:
                    return Globals.Localization.Lang.Enum_RealTimeOutputType_SonTekbinary;
                case RealTimeOutputType.Rs232:
                    return Globals.Localization.Lang.Enum_RealTimeOutputType_ASCIIoutputRS232;
                case RealTimeOutputType.Analog:
                    return Globals.Localization.Lang.Enum_RealTimeOutputType_Analogoutput420mA;
                case RealTimeOutputType.Sdi12:
                    return Globals.Localization.Lang.Enum_RealTimeOutputType_SDI12output;
                case RealTimeOutputType.Modbus:
                    return Globals.Localization.Lang.Enum_RealTimeOutputType_Modbusoutput;
            }
            // Values without a case return their enum name or number.
            return enumValue.ToString();
        }
    }
}
