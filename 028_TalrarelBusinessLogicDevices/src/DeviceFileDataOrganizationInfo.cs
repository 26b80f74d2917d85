namespace Talrarel.BusinessLogic.Devices
{
    using System.IO;
    using System.Windows;
    using Talrarel.Globals;

    /// <summary>
    /// DeviceFileDataOrganizationInfo contains details about a data file's organization and the IQ device that generated it.
    /// </summary>
    public class DeviceFileDataOrganizationInfo
    {
        /// <summary>
        /// An enum describing the device type that generated the file that these settings apply to.
        /// </summary>
        /// <value>The IqType of the device.</value>
        public IqType IqType { get; private set; }

        /// <summary>
        /// A boolean indicating whether the device that produced this file is an IQ Elite.
        /// </summary>
        /// <value>True if the device that produced this file is an IQ Elite, false otherwise.</value>
        public bool IsEliteOptionEnabled { get; private set; }

        /// <summary>
        /// A boolean indicating whether the analog output option is enabled.
        /// </summary>
        /// <value>True if the analog output option is enabled, false otherwise.</value>
        public bool IsAnalogOutputOptionEnabled { get; private set; }

      /// <summary>
        /// The serial number of the device used to generate this file.
        /// </summary>
        /// <value>The serial number of the device.</value>
        public string SerialNumber { get; private set; }
        /// <summary>
        /// The user defined site name of the files contents.
        /// </summary>
        /// <value>The site name.</value>
        public string SiteName { get; private set; }

        /// <summary>
        /// The file name used to generate the recording file.
        /// </summary>
        /// <value>The file name.</value>
        public string FileName { get; private set; }

        /// <summary>
        /// The name of the operator that entered in the settings.
        /// </summary>
        /// <value>The operator name.</value>
        public string OperatorName { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFileDataOrganizationInfo" /> class.
        /// </summary>
        /// <param name="filePath">File path to parse.</param>
        /// <exception cref="System.IO.IOException">Thrown if the file header cannot be loaded.</exception>
        public DeviceFileDataOrganizationInfo(string filePath)
        {
            var file = new Components3.YdfDataSessionClass();
            // Only the header is loaded, which is enough for the sensor info read below. A failed
            // load throws an IOException with no message.
            if (!file.LoadFileHeader(filePath, null))
            {
                throw new IOException();
            }

            try
            {
                // Everything from here on runs inside try/finally, so the session is closed even
                // if a structure or field lookup throws.
                var sensorInfo = file.SensorInfo;

                this.SerialNumber = sensorInfo.SystemInfo.SerialNumber;
                // A missing applicationOptions.enableIqElite field comes back as DBNull and is
                // read as 0, meaning the option is disabled. Any nonzero byte means it is enabled.
                IsEliteOptionEnabled = 0 != (byte)GlobalUtilities.DbNullReplace(sensorInfo.get_Structures("Info").Get("applicationOptions.enableIqElite", "", Components3.eYdfFieldFormat.YDF_UINT8), (byte)0);

                // This is set to true no matter what the file says.
                IsAnalogOutputOptionEnabled = true;

                this.IqType = DeviceConfiguration.GetIqTypeFromSensorInfo(sensorInfo);

                var ppsettings = sensorInfo.get_Structures("IQSetup");
                // FileName and SiteName are not checked for DBNull the way OperatorName is. A
                // missing field would make the cast throw.
                this.FileName = (string)ppsettings.Get("basicSetup.fileName", "", Components3.eYdfFieldFormat.YDF_CHAR);
                this.SiteName = (string)ppsettings.Get("basicSetup.siteName", "", Components3.eYdfFieldFormat.YDF_CHAR);

                // OperatorName is not a required field. There may not be one in the YDF.
                this.OperatorName = (string)GlobalUtilities.DbNullReplace(ppsettings.Get("basicSetup.operatorName", "", Components3.eYdfFieldFormat.YDF_CHAR), "");
            }
            finally
            {
                file.Close();
            }
        }
    }
}
