/*
 * Answers a desktop identification request that takes no parameters. It replies with a fixed
 * device name, a number and a version string, followed by the handheld serial number, operating
 * system and CPU serial number, each "n/a" when no handheld info is available.
 */
using System;
using TalteVan.Framework.Handheld;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class InfoCommand
    {
        #region Methods - Public

        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length > 0)
                throw new ArgumentException("Invalid parameters");

            HandheldInfo info = FrameworkSettings.GetHandheldInfo();
            communicator.SendResponse(
                "FlowTracker2",
                1,
                info == null ? "n/a" : info.SerialNumber,
                "2.0",
                info == null ? "n/a" : info.OperatingSystem,
                info == null ? "n/a" : info.CpuSerialNumber);
        }

        #endregion
    }
}
