/*
 * Packs and unpacks the bit fields of YCP sub-type bytes. Command sub-types hold the command type
 * in bits 0–2 and the data type in bits 3–6. Result sub-types hold the fail flag in bit 0, the
 * data type in bits 2–5, and the first and last fragment flags in bits 6 and 7.
 */
using CALDAREX;
using CALDAREX.Peldetro;

namespace CALDAREX.Ycp
{
    public class YcpHelp
    {
        // Sub-type of Command-packets (3 bits type, 4 bits data type)
        public static byte YCP_MAKE_CMD_CODE(YcpCommandType type, PeldetroDataType dataType) {
            // The data type field is 4 bits wide, so values of 16 or more become CustomData. For
            // example, type 2 with data type 5 gives 2 | (5 << 3) = 42.
            if ((byte)dataType >= 16) {
                dataType = PeldetroDataType.CustomData;
            }
            int val = (int)type;
            val |= (((byte)dataType) << 3);
            return (byte)val;
        }

        // Sub-type of Result-packets
        public static PeldetroDataType YCP_GET_RESULT_DATATYPE(int subType) { return (PeldetroDataType)((subType & 0x3C) >> 2); }

        public static YcpCommandType YCP_GET_CMD_TYPE(int subType) { return (YcpCommandType)(subType & 0x07); }
        public static PeldetroDataType YCP_GET_CMD_DATATYPE(int subType) { return (PeldetroDataType)((subType & 0x78) >> 3); }

        public static bool YCP_RESULT_IS_FAIL(int subType) { return (((subType) & 0x01) != 0); }
        public static bool YCP_RESULT_IS_OK(int subType) { return (((subType) & 0x01) == 0); }
        public static bool YCP_RESULT_IS_LAST(int subType) { return (((subType) & 0x80) != 0); }
        public static bool YCP_RESULT_IS_FIRST(int subType) { return (((subType) & 0x40) != 0); }

    }
}
