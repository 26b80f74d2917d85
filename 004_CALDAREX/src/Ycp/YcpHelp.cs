using System;
using System.Linq;
using CALDAREX.Peldetro;

namespace CALDAREX.Ycp
{
	public class YcpHelp
	{
		/// <summary>
		/// Calculates the YCP-Sub-Type of a command.
		/// </summary>
		/// <param name="type">The command type.</param>
		/// <param name="dataType">The main data-type of the command.</param>
		public static byte YCP_MAKE_CMD_CODE(YcpCommandType type, PeldetroDataType dataType)
		{
			// The command type sits in bits 0 to 2 and the data type from bit 3. For example, type
			// 2 with data type 5 gives 2 | 40 = 42.
			int c = (int)type;
			c |= ((byte)dataType) << 3;
			return (byte)c;
		}

		/// <summary>
		/// Gets the main data-type of a command from the YCP-Sub-Type of the result frame.
		/// </summary>
		/// <returns>The main data-type of the command.</returns>
		public static PeldetroDataType YCP_GET_RESULT_DATATYPE(int subType)
		{
			// In a result frame the data type sits in bits 2 to 5 (mask 60). For example, 0x14
			// gives 5.
			return (PeldetroDataType)(byte)((subType & 60) >> 2);
		}

		/// <summary>
		/// Gets the command type from the YCP-Sub-Type of a command frame.
		/// </summary>
		/// <returns>The command type.</returns>
		public static YcpCommandType YCP_GET_CMD_TYPE(int subType)
		{
			// Mask 7 keeps bits 0 to 2, which is the part YCP_MAKE_CMD_CODE fills from the command
			// type.
			return (YcpCommandType)(subType & 7);
		}

		/// <summary>
		/// Gets the main data-type of a command from the YCP-Sub-Type of the command frame.
		/// </summary>
		/// <returns>The main data-type of the command.</returns>
		public static PeldetroDataType YCP_GET_CMD_DATATYPE(int subType)
		{
			// Mask 120 keeps bits 3 to 6, so only data types up to 15 survive the pack and unpack;
			// 42 unpacks to 5.
			return (PeldetroDataType)(byte)((subType & 120) >> 3);
		}

		/// <summary>
		/// Indicates whether a command returned a error.
		/// </summary>
		/// <param name="subType">The YCP-Sub-Type of the response-frame of a command.</param>
		public static bool YCP_RESULT_IS_FAIL(int subType)
		{
			// Bit 0 marks failure in a result frame; YCP_RESULT_IS_OK tests the same bit, so
			// exactly one of the two is true.
			return (subType & 1) != 0;
		}

		/// <summary>
		/// Indicates whether a command returned no error.
		/// </summary>
		/// <param name="subType">The YCP-Sub-Type of the response-frame of a command.</param>
		public static bool YCP_RESULT_IS_OK(int subType)
		{
			return (subType & 1) == 0;
		}

		/// <summary>
		/// Indicates whether a rep. command is finished.
		/// </summary>
		/// <param name="subType">The YCP-Sub-Type of the response-frame of a rep. command.</param>
		public static bool YCP_RESULT_IS_LAST(int subType)
		{
			// Bit 7 marks the last frame and bit 6 the resent first frame of a repeated command;
			// they are separate bits and may both be set.
			return (subType & 128) != 0;
		}

		/// <summary>
		/// Indicates whether a rep. command has resend its first frame.
		/// </summary>
		/// <param name="subType">The YCP-Sub-Type of the response-frame of a rep. command.</param>
		public static bool YCP_RESULT_IS_FIRST(int subType)
		{
			return (subType & 64) != 0;
		}



	}
}
