/*
 * Describes one file stored on a device: a fixed name, creation time and size, plus a download
 * counter that only code in the same assembly can change.
 */
using System;

namespace Talrarel.BusinessLogic.Devices
{
    public class DeviceFileInfo
    {
        private readonly string _name;
        private readonly DateTime _creationTime;
        private readonly long _size;
        private long _bytesAlreadyDownloaded;

        public DeviceFileInfo(string name, DateTime creationTime, long size, long bytesAlreadyDownloaded)
        {
            _name = name;
            _creationTime = creationTime;
            _size = size;
            _bytesAlreadyDownloaded = bytesAlreadyDownloaded;
        }

        public string Name
        {
            get { return _name; }
        }

        public DateTime CreationTime
        {
            get { return _creationTime; }
        }

        public long Size
        {
            get { return _size; }
        }

        public long BytesAlreadyDownloaded
        {
            get { return _bytesAlreadyDownloaded; }
            internal set { _bytesAlreadyDownloaded = value; }
        }

        /// <summary>
        /// Computed on each read, so it follows any change to the counter; for example, a size of
        /// 1000 with 400 already downloaded gives 600.
        /// </summary>
        public long BytesLeftToDownload
        {
            get { return _size - _bytesAlreadyDownloaded; }
        }
    }
}
