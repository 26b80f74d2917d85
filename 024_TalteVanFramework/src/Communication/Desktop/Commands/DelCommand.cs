/*
 * Handles a desktop delete request. Its one path argument is mapped according to admin mode; a
 * directory goes to the folder-deletion helper and anything else to File.Delete. DONE is sent only
 * if neither step throws.
 */
using System;
using System.IO;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class DelCommand
    {
        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length != 1)
                throw new ArgumentException("Invalid parameters");

            string path = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);
            
            // If directory, try to delete entire directory
            if (Directory.Exists(path))
                Globals.GlobalUtilities.DeleteFolderAndWaitForCompletion(path, true);

            // Else assume it's a file
            else
                File.Delete(path);

            // Report completion
            communicator.SendResponse("DONE");
        }
    }
}
