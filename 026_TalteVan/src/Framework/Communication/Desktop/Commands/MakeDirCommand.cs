/*
 * Creates a directory for a desktop request, only in admin mode. It refuses any path that already
 * exists as a file or directory and replies DONE.
 */
using System;
using System.IO;
using TalteVan.Globals;


namespace TalteVan.Framework.Communication.Desktop.Commands
{
	public static class MakeDirCommand
	{
		public static void ProcessCommand(DesktopCommunicator communicator, String[] parameters)
		{
			// Valid range checks
			if(parameters.Length != 1)
				throw new ArgumentException("Invalid parameters");
			// Outside admin mode the request is refused before the path is even resolved.
			if(communicator.IsAdminModeOn == false)
				throw new ArgumentException("Invalid path");

			var requestedPath = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);
			if(File.Exists(requestedPath) || Directory.Exists(requestedPath))
				throw new ArgumentException("Path already exists");

			// MakeDir it
			Directory.CreateDirectory(requestedPath);
			
			communicator.SendResponse("DONE");
		}
	}
}
