using System.Collections.Generic;
using System.Globalization;
using Talrarel.Globals.Localization;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Provides methods to interpret a status code to its resulting error(s).
    /// </summary>
    public static class StatusCodeInterpreter
    {
        /// <summary>
        /// The set of status messages for errors that are encoded as an enabled bit.
        /// </summary>
        private static readonly string[] BitEncodedStatusMessages =
        {
            Lang.StatusCode_Bit0,
            Lang.StatusCode_Bit1,
            Lang.StatusCode_Bit2,
            Lang.StatusCode_Bit3,
            Lang.StatusCode_Bit4,
            Lang.StatusCode_Bit5,
            Lang.StatusCode_Bit6,
            Lang.StatusCode_Bit7,
            Lang.StatusCode_Bit8,
            Lang.StatusCode_Bit9,
            Lang.StatusCode_Bit10,
            Lang.StatusCode_Bit11,
            Lang.StatusCode_Bit12,
            Lang.StatusCode_Bit13
        };

        /// <summary>
        /// Interprets an error code and returns the resultant error(s).
        /// </summary>
        /// <param name="code">The status code to interpret.</param>
        /// <returns>A list of translated status messages.</returns>
        public static IList<string> GetErrorsForCode(int code)
        {
            var list = new List<string>();

            // Only 16 status bits are defined, so negatives and values above 0xFFFF are reported
            // as a single invalid entry.
            if (code < 0 || code > 0xFFFF)
            {
                list.Add(Lang.StatusCode_Invalid);
            }
            else if (code == 0)
            {
                list.Add(Lang.StatusCode_AllClear);
            }
            else
            {
                // One message per set bit, lowest bit first; e.g. code 0x0005 yields the bit 0 and
                // bit 2 messages.
                for (int i = 0; i < 16; i++)
                {
                    if ((1 << i & code) != 0)
                    {
                        // Bits 14 and 15 have no dedicated text and get a generic header plus the
                        // bit index, e.g. the header followed by "14".
                        if (i < BitEncodedStatusMessages.Length)
                        {
                            list.Add(BitEncodedStatusMessages[i]);
                        }
                        else
                        {
                            list.Add(Lang.StatusCode_GenericErrorHeader + i.ToString(NumberFormatInfo.InvariantInfo));
                        }
                    }
                }
            }

            return list;
        }
    }
}
