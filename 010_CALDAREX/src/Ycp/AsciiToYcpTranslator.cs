/*
 * Turns one text command line into a YcpPacket, and adds text-line send and receive helpers to
 * YcpMaster. Translate trims the line, and ParseCommand uses GetNextToken to split it into a name,
 * query and assignment flags and a list of string parameters. TranslateCommandLine sends
 * assignments to HandleCommandSet and queries to HandleCommandGet. Everything else goes to
 * HandleCommand, which looks up a packet definition by name. EncodePacket takes the packet type
 * and sub-type from the definition's "type.subType" name, and WriteParams writes the parameters in
 * member order. The extension methods wrap outgoing lines in ASCII packets ending in a carriage
 * return and unwrap incoming ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALDAREX.Peldetro;
namespace CALDAREX.Ycp
{
    /// <summary>
    /// Creates a YCP packet from a line of strings
    /// </summary>
    public partial class AsciiToYcpTranslator
    {
        /// <summary>
        /// Parsed form of a command line. questionMark is set by a '?' at either end, and
        /// assignment is set when the delimiter right after the name is '='. paramText keeps the
        /// raw text after the name, and parameters holds each token after it as a string variant.
        /// </summary>
        private class InputCommand
        {
            public bool questionMark;
            public bool assignment;
            public string commandName = "";
            public string paramText = "";
            public List<PeldetroVariant> parameters = new List<PeldetroVariant>();
        }

        /// <summary>
        /// trimChars are stripped from the whole line and from every token. Any of paramDelimiters
        /// ends a token, so "Port.1.Baudrate=9600" and "Port.1.Baudrate 9600" both split into a
        /// name and one parameter, but only the first one counts as an assignment.
        /// </summary>
        private static readonly char[] trimChars = { '\r', '\n', '\t', ' ' };
        private static readonly char[] paramDelimiters = { '\t', ' ', '=', ',' };

        /// <summary>
        /// Trimming comes first so that a trailing CR or LF from a terminal line does not hide a
        /// trailing '?' or stick to the last parameter.
        /// </summary>
        public static YcpPacket Translate(string commandLine) {
            commandLine = commandLine.Trim(trimChars);
            return TranslateCommandLine(commandLine);
        }

        /// <summary>
        /// Cuts of the next token in front of a specified set of delimiters.
        /// This function also trims away all leading and trailing tabs and spaces
        /// </summary>
        private static (string, char) GetNextToken(ref string commandLine, char[] delimiters) {
            // Works on a trimmed copy and writes the unconsumed rest back through commandLine. The
            // returned char is the delimiter that was consumed, or '\0'.
            string str = commandLine;
            str = str.Trim(trimChars);
            int delimPos = str.IndexOfAny(delimiters);
            // With no delimiter left, the whole remainder is the final token, and commandLine
            // becomes empty, which ends the parameter loop in ParseCommand.
            if (delimPos < 0) {
                // No delimiter, return the whole thing
                commandLine = "";
                return (str, '\0');
            }
            string token = str.Substring(0, delimPos);
            str = str.Substring(delimPos);
            str = str.Trim(trimChars);
            // Blanks after the token are trimmed away first, so a pure whitespace separator is
            // reported as '\0', while a following '=' or ',' is reported and consumed. For
            // example, "a = b" gives ("a", '=') and leaves " b", and "a b" gives ("a", '\0') and
            // leaves "b". Two commas in a row give an empty token on the next call.
            if (str.IndexOfAny(delimiters) == 0) {
                char delim = str[0];
                commandLine = str.Substring(1);
                return (token, delim);
            }

            commandLine = str;
            return (token, '\0');
        }

        /// <summary>
        /// An empty line returns a command with an empty name, which TranslateCommandLine turns
        /// into a bare (1, 1) packet.
        /// </summary>
        private static InputCommand ParseCommand(string commandLine) {
            InputCommand cmd = new InputCommand();

            if (commandLine.Length == 0) {
                return cmd;
            }

            // A leading '@' is dropped and has no further effect.
            if (commandLine.StartsWith("@")) {
                commandLine = commandLine.Substring(1);
            }

            // '?' is accepted at either end and removed, so "?Port.1.Baudrate" and
            // "Port.1.Baudrate?" both yield the name "Port.1.Baudrate" with questionMark set.
            if (commandLine.StartsWith("?")) {
                cmd.questionMark = true;
                commandLine = commandLine.Substring(1);
            }

            if (commandLine.EndsWith("?")) {
                cmd.questionMark = true;
                commandLine = commandLine.Substring(0, commandLine.Length - 1);
            }

            char d;
            (cmd.commandName, d) = GetNextToken(ref commandLine, paramDelimiters);
            // Captured before the loop consumes commandLine, so it holds the raw text after the
            // name's delimiter. For example, "X=1, 2" gives "1, 2".
            cmd.paramText = commandLine;
            // Only an '=' directly after the name (blanks allowed) marks an assignment, so "X 5"
            // is not one.
            cmd.assignment = (d == '=');

            while (commandLine != "") {
                string param;
                (param, d) = GetNextToken(ref commandLine, paramDelimiters);
                // Parameters stay as string variants here. WriteParams converts them to the member
                // types later.
                cmd.parameters.Add((PeldetroVariant)param);
            }
            return cmd;
        }

        private static YcpPacket TranslateCommandLine(string commandLine) {
            InputCommand command = ParseCommand(commandLine);
            // An empty line produces a packet with type 1 and sub-type 1 and no data.
            // GetSystemInfo sends the same pair as its Info_Software request.
            if (command.commandName == "") {
                return new YcpPacket(1, 1, 0);
            }

            // Assignment (e.g. Port.1.Baudrate=9600)
            if (command.assignment) {
                // Assignment is checked before the query flag, so "X=1?" is handled as a set even
                // though questionMark is also true.
                return HandleCommandSet(command);
            }

            // Query (e.g. Port.1.Baudrate?)
            if (command.questionMark) {
                return HandleCommandGet(command);
            }

            // At this point the command should simply be a known packet
            if (string.Compare(command.commandName, "BIN", true) == 0 || string.Compare(command.commandName, "raw", true) == 0) {
                command.commandName = "7.0";
            }
            if (string.Compare(command.commandName, "ASCII", true) == 0) {
                command.commandName = "6.0";
            }
            return HandleCommand(command);
        }

        /// <summary>
        /// Tries the exact name first. If that fails and the name has no dot, it retries with a
        /// "2." prefix. A dotted name that is not found throws at once, so "9.Foo" is never
        /// retried.
        /// </summary>
        private static YcpPacket HandleCommand(InputCommand command) {
            string packetTypeName = command.commandName;
            PeldetroStructureType packetDefinition = YcpPacketDefintions.GetPacketDefinition(packetTypeName);
            if (packetDefinition != null) {
                return EncodePacket(command, packetDefinition);
            }

            // if no type was given, assume command = interface 2 (system packet) command
            // Example Reboot => 2.Reboot
            int dotPos = packetTypeName.IndexOf('.');
            if (dotPos >= 0) {
                throw new C4Exception(ErrorCode.Ycp_UnknownCommand, "Cannot encode: Unknown Packet " + packetTypeName);
            }
            packetDefinition = YcpPacketDefintions.GetPacketDefinition("2." + packetTypeName);
            if (packetDefinition != null) {
                return EncodePacket(command, packetDefinition);
            }
            throw new C4Exception(ErrorCode.Ycp_UnknownCommand, "Cannot encode: Unknown Packet " + packetTypeName);
        }

        /// <summary>
        /// A definition name without a dot keeps the defaults: a command packet with sub-type 0 and
        /// no sub-type name. "7.0" yields type 7 and sub-type 0, and "2.Reboot" yields type 2 with
        /// the sub-type text "Reboot".
        /// </summary>
        private static YcpPacket EncodePacket(InputCommand command, PeldetroStructureType packetDefinition) {
            YcpPacketType packetType = YcpPacketType.CommandPacket;
            byte subType = 0;
            string subTypeString = "";
            string packetTypeName = packetDefinition.TypeName;
            int dotPos = packetTypeName.IndexOf('.');
            if (dotPos >= 0) {
                // A 'dot' indicates "{packetType}.{subType}"
                string packetTypeStr = packetTypeName.Substring(0, dotPos);
                string subTypeStr = packetTypeName.Substring(dotPos + 1);
                byte packetTypeInt = 0;
                // byte.TryParse limits the packet type to 0..255. Anything else, including
                // negative or non-numeric text, throws.
                if (!byte.TryParse(packetTypeStr, out packetTypeInt)) {
                    throw new C4Exception(ErrorCode.Ycp_UnknownCommand, "Cannot encode: Invalid packet definition " + packetTypeName);
                }
                packetType = (YcpPacketType)packetTypeInt;
                if (!byte.TryParse(subTypeStr, out subType)) {
                    // A non-numeric sub-type is accepted only for command and result packets, and
                    // it is kept as a string while the numeric sub-type stays 0.
                    if (packetType != YcpPacketType.CommandPacket && packetType != YcpPacketType.ResultPacket) {
                        throw new C4Exception(ErrorCode.Ycp_UnknownCommand, "Cannot encode: Invalid packet definition " + packetTypeName);
                    }
                    subTypeString = subTypeStr;
                }
            }

            YcpPacket packet = new YcpPacket((byte)packetType, subType, 0);

            // Command packets get the sub-type name and a NoData parameter type through
            // InitCommand before the parameters are written. FixCommandDataType is called only
            // after they are written. All other packet types carry the parameters directly as
            // their payload.
            if (packetType == YcpPacketType.CommandPacket) {
                packet.InitCommand(subTypeString, YcpCommandType.Command, PeldetroDataType.NoData);
                WriteParams(packet, command, packetDefinition);
                packet.FixCommandDataType();
            } else {
                // Otherwise write as shortcut packet
                WriteParams(packet, command, packetDefinition);
            }
            return packet;
        }

        /// <summary>
        /// Pairs the first min(member count, parameter count) parameters with the members in order.
        /// If the member that receives the last of those parameters is an array, its element type
        /// is used, and every surplus parameter is written with that element type as well. Without
        /// such an array, surplus parameters are written as single bytes. For example, with members
        /// (a byte, an array of 2-byte elements) and parameters "1 2 3", 1 is written as a byte,
        /// and then 2 and 3 are written as 2-byte elements.
        /// </summary>
        private static void WriteParams(YcpPacket packet, InputCommand command, PeldetroStructureType packetDefinition) {
            // all int commands until last
            int maxMemberIndex = packetDefinition.Members.Length;
            if (command.parameters.Count < maxMemberIndex) {
                maxMemberIndex = command.parameters.Count;
            }
            PeldetroArrayType arrayType = null;
            PeldetroDataType dataType = PeldetroDataType.NoData;
            ushort dataSize = 0;
            for (int i = 0; i < maxMemberIndex; ++i) {
                PeldetroMemberDef memberDef = packetDefinition.Members[i];
                dataType = memberDef.MemberType.DataType;
                dataSize = memberDef.MemberType.DataSize;
                if (dataType.IsArray() && i == maxMemberIndex - 1) {
                    // last member is an array, so use final number of params as size
                    arrayType = memberDef.MemberType as PeldetroArrayType;
                    dataType = arrayType.ElementType.DataType;
                    dataSize = arrayType.ElementType.DataSize;
                }
                // Checked after array unwrapping, so arrays of simple elements pass, but
                // structures and nested types throw.
                if (!dataType.IsSimpleValue()) {
                    throw new C4Exception(ErrorCode.Ycp_InvalidDataFormat, "Cannot encode: Only simple types supported: " + packetDefinition.TypeName);
                }
                PeldetroVariant param = command.parameters[i];
                // special cases for string types
                if (dataType == PeldetroDataType.String) {
                    packet.Data.Write((string)param);
                } else if (dataType == PeldetroDataType.FixedString) {
                    // A fixed string is written with the member's own size, dataSize.
                    packet.Data.WriteFixedString((string)param, dataSize);
                } else {
                    // convert param to correct type and size before writing
                    param = param.ChangeType(dataType);
                    packet.Data.WriteBytes8(dataSize, param.Get64BitBinary(), dataType.Normalize());
                }
            }
            // now write remaining values of last array object
            if (arrayType == null) {
                dataType = PeldetroDataType.Byte;
                dataSize = 1;
            }

            if (dataType.IsSimpleValue()) {
                // Starts at maxMemberIndex, so only the parameters the member loop did not consume
                // are written here.
                for (int i = maxMemberIndex; i < command.parameters.Count; ++i) {
                    PeldetroVariant param = command.parameters[i];
                    // special cases for string types
                    if (dataType == PeldetroDataType.String) {
                        packet.Data.Write((string)param);
                    } else if (dataType == PeldetroDataType.FixedString) {
                        packet.Data.WriteFixedString((string)param, dataSize);
                    } else {
                        // convert param to correct type and size before writing
                        param = param.ChangeType(dataType);
                        packet.Data.WriteBytes8(dataSize, param.Get64BitBinary(), dataType.Normalize());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Line-oriented text exchange over the ASCII packet type, on top of YcpMaster's packet calls.
    /// </summary>
    public static class YcpAsciiExtensions
    {
        public static void WriteLine(this YcpMaster ycp, string line) {
            // A carriage return is appended only when it is missing, so a line never ends up with
            // two. The text is then sent as UTF-8 in an ASCII packet with sub-type 0.
            if (!line.EndsWith("\r")) {
                line += "\r";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(line);
            // send as command: type=6, command=0
            ycp.WritePacket((byte)YcpPacketType.AsciiPacket, 0, bytes, bytes.Length);
        }

        /// <summary>
        /// Same as ReadLineOrNull, but a timeout raises a C4Exception with ResponseTimeout instead
        /// of returning null.
        /// </summary>
        public static string ReadLine(this YcpMaster ycp, int timeoutMs = 3000, System.Threading.WaitHandle abortEvent = null) {
            string line = ReadLineOrNull(ycp, timeoutMs, abortEvent);
            if (line == null) {
                throw new C4Exception(ErrorCode.ResponseTimeout);
            }
            return line;
        }

        public static string ReadLineOrNull(this YcpMaster ycp, int timeoutMs = 3000, System.Threading.WaitHandle abortEvent = null) {
            // wait for ascii package
            YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.AsciiPacket, timeoutMs, abortEvent);
            // Null means no ASCII packet arrived in time. Packets of other types that arrive while
            // waiting are taken and dropped by YcpMaster.WaitForPacket.
            if (packet == null) {
                return null;
            }
            // The whole payload is read as text. Then every leading LF and every trailing CR is
            // removed, so a "\nabc\r" payload gives "abc".
            string line = packet.Data.ReadFixedString(packet.Data.Size);
            line = line.TrimStart(new char[] { '\n'});
            line = line.TrimEnd(new char[] { '\r'});
            return line;
        }
    }
}
