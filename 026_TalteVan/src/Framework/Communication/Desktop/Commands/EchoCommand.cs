/*
 * Sends every parameter back as the response and requires at least one; OfType drops any null
 * entries before sending.
 */
using System;
using System.Linq;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class EchoCommand
    {
        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            // validate parameters
            if (parameters.Length == 0)
                throw new ArgumentException("Invalid parameters");

            // send response
            communicator.SendResponse(parameters.OfType<object>().ToArray());
        }
    }
}
