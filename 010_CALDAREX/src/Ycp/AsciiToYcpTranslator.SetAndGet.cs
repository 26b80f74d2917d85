namespace CALDAREX.Ycp
{
    public partial class AsciiToYcpTranslator
    {
        /// <summary>
        /// "Name=text" becomes a Set command for the variable, carrying the text after the '=' as
        /// a string; the instrument converts it to the variable's type.
        /// </summary>
        private static YcpPacket HandleCommandSet(InputCommand command) {
            YcpPacket packet = new YcpPacket(0, 0, 0);
            packet.InitCommand(command.commandName, YcpCommandType.Set);
            packet.Data.Write(command.paramText);
            packet.FixCommandDataType();
            return packet;
        }

        /// <summary>
        /// "Name?" becomes a Get command for the variable; text after the name goes along as a
        /// string parameter.
        /// </summary>
        private static YcpPacket HandleCommandGet(InputCommand command) {
            YcpPacket packet = new YcpPacket(0, 0, 0);
            packet.InitCommand(command.commandName, YcpCommandType.Get);
            if (command.paramText != "") {
                packet.Data.Write(command.paramText);
                packet.FixCommandDataType();
            }
            return packet;
        }
    }
}
