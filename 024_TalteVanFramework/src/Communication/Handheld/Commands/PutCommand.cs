/*
 * Builds a PUT request from a file path, an optional PARTIAL range marker and the data bytes.
 * ResultDone is set from a single reply field reading DONE.
 */
using System;
using System.IO;
using System.Globalization;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
    public class PutCommand : CommandBase
    {
        public bool ResultDone { get; private set; }

        public PutCommand(string filePath, int startOffset, int totalLength, byte[] data)
            : base("PUT")
        {
            Parameters.Add(filePath);
            // The marker is omitted only when the chunk is the whole file. Offset 0 with 100 bytes
            // of a 100-byte total sends none. Offset 100 with a total of 300 sends
            // "PARTIAL:100/300".
            if (startOffset != 0 || (startOffset + data.Length != totalLength))
            {
                Parameters.Add(String.Format(NumberFormatInfo.InvariantInfo, "PARTIAL:{0}/{1}", startOffset, totalLength));
            }
            Parameters.Add(data);
        }

        public override void ProcessResponse(string[] responseFields)
        {
            base.ProcessResponse(responseFields);

            if (responseFields.Length != 1) throw new IOException();

            ResultDone = responseFields[0].Equals("DONE", StringComparison.InvariantCultureIgnoreCase);
        }

    }
}
