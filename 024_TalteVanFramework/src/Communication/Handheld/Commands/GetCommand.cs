/*
 * Requests one section of a remote file, starting at a chosen offset, and checks the reply before
 * exposing it. The reply must have exactly two fields: a "SEGMENT:start/length/size" header and
 * the section as Base64. The header must echo the requested offset and fit inside the file size,
 * and the decoded bytes must match the stated length, or an IOException is thrown.
 */
using System;

namespace TalteVan.Framework.Communication.Handheld.Commands
{
  public class GetCommand : CommandBase
  {
    private readonly int _startOffset;

    public int ResultStartOffset { get; private set; }

    public int ResultSectionLength { get; private set; }

    public int ResultFileSize { get; private set; }

    public byte[] ResultData { get; private set; }

    public GetCommand(string filePath, int startOffset = 0)
      : base("GET")
    {
      _startOffset = startOffset;
      Parameters.Add(filePath);
      // The offset is sent as the second parameter, after the path.
      Parameters.Add(_startOffset);
    }

    public override void ProcessResponse(string[] responseFields)
    {
      base.ProcessResponse(responseFields);

      if (responseFields.Length != 2)
        throw new System.IO.IOException();

      if (!responseFields[0].StartsWith("SEGMENT:"))
        throw new System.IO.IOException();

      var values = responseFields[0].Substring("SEGMENT:".Length).Split(new[] { '/' });
      if (values.Length != 3)
        throw new System.IO.IOException();

      ResultStartOffset = int.Parse(values[0], System.Globalization.NumberFormatInfo.InvariantInfo);
      ResultSectionLength = int.Parse(values[1], System.Globalization.NumberFormatInfo.InvariantInfo);
      ResultFileSize = int.Parse(values[2], System.Globalization.NumberFormatInfo.InvariantInfo);

      // Example: a request at offset 0 accepts "SEGMENT:0/512/2048" but rejects
      // "SEGMENT:512/512/2048".
      if (ResultStartOffset != _startOffset)
        throw new System.IO.IOException();

      // Example: start 1600 plus length 512 is 2112, which exceeds size 2048 and is rejected.
      if (ResultStartOffset + ResultSectionLength > ResultFileSize)
        throw new System.IO.IOException();

      ResultData = System.Convert.FromBase64String(responseFields[1]);

      if (ResultSectionLength != ResultData.Length)
        throw new System.IO.IOException();
    }
  }
}
