using System;
using System.Globalization;

namespace TalteVan.Framework.Communication.Handheld.Commands.Data
{
    /// <summary>
    /// This class represents an item in a folder on the remote device.  It corresponds
    /// to one of the array elements in a DIR command.
    /// </summary>
    public class DeviceFolderItemInfo
    {
        public DeviceFolderItemInfo(string dirCommandField)
        {
            // The field is expected as name|yyyyMMdd-HHmmss.fff|size-or-FOLDER. Any other field
            // count throws.
            string[] fields =
                dirCommandField.Split(new char[] { '|' }); //note bar symbol, not capital i.
            if (fields.Length != 3)
                throw new ArgumentException();

            Name = fields[0];
            // The timestamp is read as UTC and returned with Kind Utc. A bad format throws
            // FormatException.
            CreationTime = DateTime.ParseExact(fields[1],
                "yyyyMMdd-HHmmss.fff", DateTimeFormatInfo.InvariantInfo,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

            if (fields[2].Equals("FOLDER", StringComparison.OrdinalIgnoreCase))
            {
                IsDirectory = true;
            }
            else
            {
                // Size stays 0 for folders.
                Size = Int64.Parse(fields[2], NumberFormatInfo.InvariantInfo);
            }
        }

        public bool IsDirectory { get; private set; }
        public string Name { get; private set; }
        public DateTime CreationTime { get; private set; }
        public long Size { get; private set; }
    }
}
