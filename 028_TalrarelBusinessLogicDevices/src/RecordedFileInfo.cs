/*
 * Loads what is needed to show a recorded file. It opens the file in a Components3 data session
 * and builds a DeviceConfiguration from it. If a workspace file exists beside the recording, its
 * channel shape, flow and water settings replace the recorded ones. The session is closed once the
 * configuration is built. Common workspace errors are ignored, so the recording still loads with
 * its own settings. Common C3 errors become an IOException with a localized message, and other
 * errors are rethrown.
 */
using System;
using System.IO;

namespace Talrarel.BusinessLogic.Devices
{
    public class RecordedFileInfo
    {
        public DeviceConfiguration DeviceConfiguration { get; set; }
        public WorkspaceFile WorkspaceFile { get; set; }

        public RecordedFileInfo(string filePath)
        {
            try
            {
                Components3.YdfDataSession iqData = new Components3.YdfDataSessionClass();
                if (!iqData.OpenDirectFile(filePath, 0, null))
                {
                    // This bare IOException also reaches the outer catch, so it is rethrown or
                    // wrapped depending on that check.
                    throw new IOException();
                }

                try
                {
                    // The configuration is built while the session is open, and the finally below
                    // closes the session after the workspace step.
                    DeviceConfiguration = new DeviceConfiguration(iqData);
                    {
                        string workspaceFilePath = Globals.GlobalUtilities.GetWorkspaceFilePath(filePath);

                        if (File.Exists(workspaceFilePath))
                        {
                            try
                            {
                                WorkspaceFile = new WorkspaceFile(workspaceFilePath);
                                // These copies run in order, so a failure partway leaves the
                                // values already copied in place.
                                DeviceConfiguration.ChannelShapeConfiguration = WorkspaceFile.ChannelShapeConfiguration;
                                DeviceConfiguration.FlowSettingsConfiguration = WorkspaceFile.FlowSettingsConfiguration;
                                DeviceConfiguration.WaterSalinity = WorkspaceFile.WaterSalinity;

                                DeviceConfiguration.WaterTemperatureMode = WorkspaceFile.WaterTemperatureMode;
                                DeviceConfiguration.WaterTemperature = WorkspaceFile.WaterTemperature;
                                DeviceConfiguration.WaterSoundSpeedMode = WorkspaceFile.WaterSoundSpeedMode;
                                DeviceConfiguration.WaterSoundSpeed = WorkspaceFile.WaterSoundSpeed;
                            }
                            catch (Exception ex)
                            {
                                // Only common exceptions are swallowed here; any other kind goes
                                // to the outer catch.
                                if (Globals.GlobalUtilities.IsCommonException(ex) == false)
                                {
                                    throw;
                                }
                                // We still want to display the files
                            }
                        }
                    }
                }
                finally
                {
                    iqData.Close();
                }
            }
            catch (Exception ex)
            {
                // The outer catch also sees exceptions rethrown from the workspace step.
                if (Globals.GlobalUtilities.IsCommonC3Exception(ex) == false)
                {
                    throw;
                }
                throw new IOException(Globals.Localization.Lang.Common_ErrorReadingFile, ex);
            }
        }
    }
}
