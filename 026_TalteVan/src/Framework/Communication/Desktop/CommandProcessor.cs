/*
 * Routes desktop-link commands to their handler classes by name, after upper-casing the name so
 * matching ignores case. DIR and PUT get the pending partial slot by ref and may leave a command
 * name in it. When a different command arrives next, the pending one is first run again with null
 * parameters and the slot is cleared.
 */
using System;
using TalteVan.Framework.Communication.Desktop.Commands;
using TalteVan.Globals;

namespace TalteVan.Framework.Communication.Desktop
{
    public class CommandProcessor
    {
        private readonly DesktopCommunicator _communicator;
        /// <summary>
        /// Name of a command that left an exchange unfinished, or null when nothing is pending.
        /// </summary>
        private string _pendingPartialCommand;

        public CommandProcessor(DesktopCommunicator communicator)
        {
            _communicator = communicator;
        }

        public void ProcessCommand(string command, string[] parameters)
        {
            command = GlobalUtilities.ToUpperInvariant(command);
            // The nested call sees its own name as the pending one, so it does not recurse again.
            // The slot is then cleared, overriding whatever the handler stored. This runs before
            // the switch, so even an unknown command flushes it.
            if (_pendingPartialCommand != null && _pendingPartialCommand != command)
            {
                ProcessCommand(_pendingPartialCommand, null);
                _pendingPartialCommand = null;
            }

            switch (command)
            {
                case "PING":
                    PingCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "INFO":
                    InfoCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "ECHO":
                    EchoCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "DIR":
                    // DIR and PUT are the only handlers that can set the pending slot.
                    DirCommand.ProcessCommand(_communicator, parameters, ref _pendingPartialCommand);
                    break;

                case "GET":
                    GetCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "PUT":
                    PutCommand.ProcessCommand(_communicator, parameters, ref _pendingPartialCommand);
                    break;

                case "DEL":
                    DelCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "MKDIR":
                    MakeDirCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "RUN":
                    RunCommand.ProcessCommand(_communicator, parameters);
                    break;

                case "SYSCMD":
                    SystemCommand.ProcessCommand(_communicator, parameters);
                    break;

                default:
                    // Any name outside the list above is rejected with an exception, after any
                    // pending command has already been flushed.
                    throw new ArgumentException("Unknown Command");
            }
        }
    }
}
