/*
 * Sends one file's bytes to the desktop, at most 11850 per reply. With only a path, the data is
 * preceded by a "SEGMENT:offset/length/total" header only when the file doesn't fit one reply.
 * With a start offset the header is always sent, so the desktop can keep requesting the following
 * chunks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalteVan.Globals;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class GetCommand
    {
        #region Methods - Public

        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length < 1 || parameters.Length > 2)
                throw new ArgumentException("Invalid parameters");

            string path = CommunicationUtilities.GetFinalPath(parameters[0], communicator.IsAdminModeOn);
            if (!File.Exists(path))
                throw new ArgumentException("Invalid file");

            using (FileStream stream = File.OpenRead(path))
            {
                long length = stream.Length;

                int startOffset = 0;
                bool forceSegmenting = false;
                if (parameters.Length == 2)
                {
                    // The offset must lie inside the file; an offset equal to the length is
                    // accepted only for an empty file, where both are 0.
                    if (!GlobalUtilities.Int32TryParse(parameters[1], NumberFormatInfo.InvariantInfo, out startOffset) || startOffset < 0 || startOffset > length || (startOffset == length && length > 0))
                        throw new ArgumentException("Invalid start_offset");
                    forceSegmenting = true;
                }

                long readLength = length - startOffset;
                // Example: for a 30000-byte file, offset 0 reads 11850 bytes, and because 11850 <
                // 30000 the header is added; offset 23700 reads the last 6300.
                if (readLength > 11850L)
                    readLength = 11850L;

                stream.Seek(startOffset, SeekOrigin.Begin);
                byte[] data = new byte[readLength];
                stream.Read(data, 0, data.Length);

                var responseValues = new List<object>();
                if (forceSegmenting || startOffset + readLength < length)
                    responseValues.Add(string.Format(CultureInfo.InvariantCulture, "SEGMENT:{0}/{1}/{2}", startOffset, readLength, length));
                responseValues.Add(data);

                communicator.SendResponse(responseValues.ToArray());
            }
        }

        #endregion
    }
}
