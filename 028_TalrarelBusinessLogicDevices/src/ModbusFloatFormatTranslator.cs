/*
 * Gives each ModbusFloatFormat value its localized display text, taken from the shared language
 * resources when the method is called.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="ModbusFloatFormat"/> enumeration.
    /// </summary>
    public static class ModbusFloatFormatTranslator
    {
        public static string Translate(this ModbusFloatFormat enumValue)
        {
            switch (enumValue)
            {
                case ModbusFloatFormat.IeeeStandardFloatingPoint:
                    return Globals.Localization.Lang.Enum_ModbusFloatFormat_IEEEstandardfloatingpoint;
                case ModbusFloatFormat.InverseFloatingPoint:
                    return Globals.Localization.Lang.Enum_ModbusFloatFormat_Inversefloatingpoint;
            }
            // Values without a case return their enum name or number rather than throwing.
            return enumValue.ToString();
        }
    }
}
