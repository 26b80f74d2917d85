using System;
using System.Collections.Generic;
using Talrarel.Globals;

namespace Talrarel.Ctd.Devices
{
    /// <summary>What a device is doing.</summary>
    public enum DeviceOperation
    {
        None,
        RefreshingInfo,
        DownloadingFiles,
        FormattingMemory,
        UpgradingFirmware,
        ResettingFactoryDefaults,
        ProgrammingConfiguration
    }

    public static class DeviceOperationTranslator
    {
        public static string Translate(this DeviceOperation enumValue)
        {
            return CommonUtilities.ConvertPascalCaseToStringWithSpaces(enumValue.ToString());
        }
    }

    /// <summary>The device's state as last read, never changed afterwards.</summary>
    public sealed class DeviceStatusImmutable
    {
        public DeviceStatusImmutable(int firmwareVersion, int filesCount, int newFilesCount, int percentFree, DeviceOperation operation, int operationCompletionPercentage,
                                      IDictionary<string, string> configuration)
        {
            FirmwareVersion = firmwareVersion;
            FilesCount = filesCount;
            NewFilesCount = newFilesCount;
            PercentFree = percentFree;
            Operation = operation;
            OperationCompletionPercentage = operationCompletionPercentage;
            Configuration = configuration;
        }

        /// <summary>Firmware version times 100; 0 for a device without firmware.</summary>
        public int FirmwareVersion { get; private set; }
        public int FilesCount { get; private set; }
        /// <summary>Files on the device not yet downloaded.</summary>
        public int NewFilesCount { get; private set; }
        public int PercentFree { get; private set; }
        public DeviceOperation Operation { get; private set; }
        public int OperationCompletionPercentage { get; private set; }
        /// <summary>The configuration values the device holds, by name.</summary>
        public IDictionary<string, string> Configuration { get; private set; }

        public DeviceStatusImmutable WithOperation(DeviceOperation operation, int operationCompletionPercentage)
        {
            return new DeviceStatusImmutable(FirmwareVersion, FilesCount, NewFilesCount, PercentFree, operation, operationCompletionPercentage, Configuration);
        }
    }

    /// <summary>A CTD device, listed by the user, known from its files, or connected now.</summary>
    public sealed class Device
    {
        internal Device(Guid id, string serialNumber, bool isListed)
        {
            Id = id;
            SerialNumber = serialNumber;
            IsListed = isListed;
        }

        public Guid Id { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsListed { get; internal set; }

        /// <summary>The instrument connection; null while the device is not connected.</summary>
        internal DeviceConnection Connection { get; set; }

        public bool IsActive
        {
            get { return Connection != null; }
        }

        public bool IsBusy { get; internal set; }
        public bool IsCancelRequested { get; internal set; }
        public DeviceStatusImmutable DeviceStatus { get; internal set; }
    }

    public sealed class DeviceUpdatedEventArgs : EventArgs
    {
        public DeviceUpdatedEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }
    }
}
