/*
 * Answers a ping by storing the optional single parameter as the communicator's connected client
 * name and replying PONG.
 */
using System;
using System.Linq;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
	public static class PingCommand
	{
		public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
		{
			if (parameters.Length > 1)
			{
				throw new ArgumentException("Invalid parameters");
			}
			// With no parameters, FirstOrDefault yields null, which clears any earlier client
			// name.
			communicator.ConnectedClientName = parameters.FirstOrDefault();
			communicator.SendResponse("PONG");
		}
	}
}
