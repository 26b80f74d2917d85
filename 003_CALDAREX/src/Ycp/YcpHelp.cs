/*
 * Bit-field helpers for YCP packet subtypes. Command subtypes hold the command type in bits 0–2
 * and the data type in bits 3–6. Result subtypes hold a fail flag in bit 0, the data type in bits
 * 2–5, and first/last flags in bits 6 and 7.
 */
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ycp
{
    public class YcpHelp
    {
        /// <summary>
        /// Example: command type 2 with data type 5 gives 2 | (5 &lt;&lt; 3) = 42 (0x2A).
        /// YCP_GET_CMD_TYPE and YCP_GET_CMD_DATATYPE split that back into 2 and 5.
        /// </summary>
        public static byte YCP_MAKE_CMD_CODE(YcpCommandType type, PeldetroDataType dataType)
        {
            int code = (int)type;
            code |= (byte)dataType << 3;
            return (byte)code;
        }
        public static PeldetroDataType YCP_GET_RESULT_DATATYPE(int subType)
        {
            return (PeldetroDataType)(byte)((subType & 0x3C) >> 2);
        }
        public static YcpCommandType YCP_GET_CMD_TYPE(int subType)
        {
            return (YcpCommandType)(subType & 0x07);
        }
        public static PeldetroDataType YCP_GET_CMD_DATATYPE(int subType)
        {
            return (PeldetroDataType)(byte)((subType & 0x78) >> 3);
        }
        public static bool YCP_RESULT_IS_FAIL(int subType)
        {
            return ((subType & 0x01) != 0);
        }
        public static bool YCP_RESULT_IS_OK(int subType)
        {
            return ((subType & 0x01) == 0);
        }
        public static bool YCP_RESULT_IS_LAST(int subType)
        {
            return ((subType & 0x80) != 0);
        }
        public static bool YCP_RESULT_IS_FIRST(int subType)
        {
            return ((subType & 0x40) != 0);
        }
    }
}
