/*
 * Gives each ModbusBaudRate value its bit rate as plain digits, with no localization. The member
 * number does not follow the rate order: BaudRate0 comes first but gives 19200, and BaudRate1
 * gives the lowest rate, 300.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Translation for <see cref="ModbusBaudRate"/> enumeration.
    /// </summary>   
    public static class ModbusBaudRateTranslator
    {
        public static string Translate(this ModbusBaudRate enumValue)
        {
            switch (enumValue)
            {
                // BaudRate0 and BaudRate8 both return "19200", so this text cannot be turned back
                // into a single enum value.
                case ModbusBaudRate.BaudRate0:
                    return "19200";
                case ModbusBaudRate.BaudRate1:
                    return "300";
                case ModbusBaudRate.BaudRate2:
                    return "600";
                case ModbusBaudRate.BaudRate3:
                    return "1200";
                case ModbusBaudRate.BaudRate4:
                    return "2400";
                case ModbusBaudRate.BaudRate5:
                    return "4800";
                case ModbusBaudRate.BaudRate6:
                    return "9600";
                case ModbusBaudRate.BaudRate7:
                    return "14400";
                case ModbusBaudRate.BaudRate8:
                    return "19200";
                case ModbusBaudRate.BaudRate9:
                    return "38400";
                case ModbusBaudRate.BaudRate10:
                    return "57600";
                case ModbusBaudRate.BaudRate11:
                    return "115200";
            }
            // Any other value returns its ToString text, not a rate.
            return enumValue.ToString();
        }
    }
}
