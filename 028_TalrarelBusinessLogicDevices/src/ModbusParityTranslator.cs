/*
 * Gives each ModbusParity value its localized display text, taken from the shared language
 * resources when the method is called.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="ModbusParity"/> enumeration.
    /// </summary>
    public static class ModbusParityTranslator
    {
        public static string Translate(this ModbusParity enumValue)
        {
            switch (enumValue)
            {
                case ModbusParity.None:
                    return Globals.Localization.Lang.Enum_ModbusParity_None;
                case ModbusParity.Odd:
                    return Globals.Localization.Lang.Enum_ModbusParity_Odd;
                case ModbusParity.Even:
                    return Globals.Localization.Lang.Enum_ModbusParity_Even;
            }
            // Values without a case return their enum name or number rather than throwing.
            return enumValue.ToString();
        }
    }
}
