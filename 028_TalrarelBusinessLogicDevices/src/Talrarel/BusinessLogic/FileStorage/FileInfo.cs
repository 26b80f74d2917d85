/*
 * Records a recorder file's storage-relative path together with the device and site details from
 * its organisation info, and converts them to and from a PropertyBag for persistence. The first
 * constructor copies from DeviceFileDataOrganizationInfo, and the second restores a bag produced
 * by Serialize, using the same keys.
 */
using System;
using System.IO;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.FileStorage
{
    // Contains info about a recorder file and where that file exists in 
    // the recorder files database.
    public class FileInfo: IPropertyBagSerializable
    {
        /// <summary>
        /// Serialize does not write this flag, so the PropertyBag constructor leaves it false,
        /// while the other constructor sets it to true.
        /// </summary>
        internal Boolean FileStillExistsInStorageFolder { get; set; }

        /// <summary>
        /// Relative to the storage folder; the setter is private, so it is fixed once constructed.
        /// </summary>
        public String RelativePath { get; private set; }

        public IqType IqType { get; private set; }

        public Boolean IsEliteOptionEnabled { get; private set; }
        public Boolean IsAnalogOutputOptionEnabled { get; private set; }
        public String SerialNumber { get; private set; }
        public String SiteName { get; private set; }
        public String IqStandardSettingsFileName { get; private set; }
        public String OperatorName { get; private set; }

        public FileInfo(String relativePath, DeviceFileDataOrganizationInfo deviceFileDataOrganizationInfo)
        {
            this.FileStillExistsInStorageFolder = true; // Only gets set to false when file is removed
        
            this.RelativePath = relativePath;

            this.IsEliteOptionEnabled = deviceFileDataOrganizationInfo.IsEliteOptionEnabled;
            this.IsAnalogOutputOptionEnabled = deviceFileDataOrganizationInfo.IsAnalogOutputOptionEnabled;
            this.IqType = deviceFileDataOrganizationInfo.IqType;
            this.SerialNumber = deviceFileDataOrganizationInfo.SerialNumber;
            this.SiteName = deviceFileDataOrganizationInfo.SiteName;
            // The organisation info's FileName is kept under the name IqStandardSettingsFileName,
            // and that name is also the serialization key.
            this.IqStandardSettingsFileName = deviceFileDataOrganizationInfo.FileName;
            this.OperatorName = deviceFileDataOrganizationInfo.OperatorName;
        }

        /// <summary>
        /// Reads back each key that Serialize writes, so any renamed or added key must change in
        /// both places.
        /// </summary>
        public FileInfo(PropertyBag serializationInfo)
        {
            this.RelativePath = serializationInfo.GetString("RelativePath");
            this.IsEliteOptionEnabled = serializationInfo.GetBoolean("IsEliteOptionEnabled");
            this.IsAnalogOutputOptionEnabled = serializationInfo.GetBoolean("IsAnalogOutputOptionEnabled");
            this.IqType = serializationInfo.GetEnum<IqType>("IqType");
            this.SerialNumber = serializationInfo.GetString("SerialNumber");
            this.SiteName = serializationInfo.GetString("SiteName");
            this.IqStandardSettingsFileName = serializationInfo.GetString("IqStandardSettingsFileName");
            this.OperatorName = serializationInfo.GetString("OperatorName");
        }
        
        /// <summary>
        /// IqType is stored as its enum value and is read back with GetEnum&lt;IqType&gt;.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.AddValue("RelativePath", this.RelativePath);
            propertyBag.AddValue("IqType", this.IqType);
            propertyBag.AddValue("IsEliteOptionEnabled", this.IsEliteOptionEnabled);
            propertyBag.AddValue("IsAnalogOutputOptionEnabled", this.IsAnalogOutputOptionEnabled);
            propertyBag.AddValue("SerialNumber", this.SerialNumber);
            propertyBag.AddValue("SiteName", this.SiteName);
            propertyBag.AddValue("IqStandardSettingsFileName", this.IqStandardSettingsFileName);
            propertyBag.AddValue("OperatorName", this.OperatorName);
            return propertyBag;
        }

    }
}
