/*
 * Answers a parameterless info request with a fixed name, the number 1, the handheld serial, a
 * fixed version text, the operating system and the CPU serial. Each handheld field becomes n/a
 * when no handheld info is available.
 */
using System;
using TalteVan.Globals;


namespace TalteVan.Framework.Communication.Desktop.Commands
{
	public static class InfoCommand
	{
		// Server Info Request//
		public static void ProcessCommand(DesktopCommunicator communicator, String[] parameters)
		{
			// Valid range checks
			if(parameters.Length > 0)
				throw new ArgumentException("Invalid parameters");

			var handheldInfo = FrameworkSettings.GetHandheldInfo();
			communicator.SendResponse("FlowTracker2-Loader", 1,
			                          (handheldInfo == null) ? "n/a" : handheldInfo.SerialNumber,
			                          "1.6.7",
			                          (handheldInfo == null) ? "n/a" : handheldInfo.OperatingSystem,
			                          (handheldInfo == null) ? "n/a" : handheldInfo.CpuSerialNumber);
		}
	}
}
