/*
 * Handles a desktop delete command by resolving its single path argument, deleting a folder tree
 * or a single file there, and replying DONE.
 */
using System;
using System.IO;
using TalteVan.Globals;


namespace TalteVan.Framework.Communication.Desktop.Commands
{

	// ReSharper disable once UnusedMember.Global
	public static class DelCommand
	{
		public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
		{
			if (parameters.Length != 1) throw new ArgumentException("Invalid parameters");

			string finalPath = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);

			if (Directory.Exists(finalPath))
			{
				GlobalUtilities.DeleteFolderAndWaitForCompletion(finalPath, true);
			}
			else
			{
				File.Delete(finalPath);
			}

			// DONE is sent only when the delete above returned without throwing.
			communicator.SendResponse("DONE");
		}

	}
}
