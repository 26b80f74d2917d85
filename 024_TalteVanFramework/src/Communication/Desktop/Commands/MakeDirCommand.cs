/*
 * Creates a single directory at the desktop's request, only while admin mode is on. It fails if a
 * file or directory already exists at the resolved path and replies "DONE" on success.
 */
using System;
using System.IO;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class MakeDirCommand
    {
        #region Methods - Public

        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length != 1)
                throw new ArgumentException("Invalid parameters");

            // Creating a directory is a administrator only feature
            if (!communicator.IsAdminModeOn)
                throw new ArgumentException("Invalid path");

            // Admin mode is known to be on here, so the path resolves with admin rights.
            string path = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);
            if (File.Exists(path) || Directory.Exists(path))
                throw new ArgumentException("Path already exists");

            Directory.CreateDirectory(path);

            communicator.SendResponse("DONE");
        }

        #endregion
    }
}
