/*
 * Handles the RUN request: takes exactly one path parameter, refuses unless the communicator is in
 * admin mode, resolves the path through GetFinalPath and requires the file to exist. It then
 * starts the file as a process with empty arguments and replies "DONE". Because admin mode is
 * required, GetFinalPath skips the user path check and accepts absolute paths here.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    /// <summary>
    /// Implements the RUN command
    /// </summary>
    public static class RunCommand
    {
        /// <summary>
        /// Main method for processing the command
        /// </summary>
        /// <param name="communicator">Desktop communicator instance</param>
        /// <param name="parameters">Command parameters</param>
        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length != 1)
            {
                throw new ArgumentException("Invalid parameters");
            }

            if (!communicator.IsAdminModeOn)
            {
                throw new ArgumentException("Invalid operation");
            }

            var path = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);
            if (!File.Exists(path))
            {
                throw new ArgumentException("File does not exist");
            }
            Process.Start(path, "");
            communicator.SendResponse("DONE");
        }
    }
}
