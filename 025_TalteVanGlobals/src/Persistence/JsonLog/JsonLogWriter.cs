/*
 * Writes log records as UTF-8 text, each a comma-separated line ended by a blank line. The stream
 * constructor writes a format header record first, so caller records follow it; Dispose, guarded
 * against repeats, closes the writer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace TalteVan.Globals.Persistence.JsonLog
{
  public sealed class JsonLogWriter : IDisposable
  {
    private readonly StreamWriter _streamWriter;
    private bool _isDisposed;

    public JsonLogWriter(string path)
      : this(PortableIO.FileCreate(path))
    {
    }

    public JsonLogWriter(Stream stream)
    {
      _streamWriter = new StreamWriter(stream, Encoding.UTF8);

      var formatProperties = new PropertyBag();
      formatProperties.SetString("FormatName", "JsonLog");
      formatProperties.SetString("FormatVersion", JsonLogUtilities.FormatVersion);
      formatProperties.SetStringArray("Fields", new[] { "RecordType", "RecordId (optional)", "RecordTime (optional)", "Json" });
      Write(new JsonLogRecord(JsonLogUtilities.FormatInfoRecordType, JsonLogUtilities.FormatVersion, formatProperties.ToCompactString()));
    }

    public void Write(JsonLogRecord record)
    {
      // A record of type X with no id or time and Json {} is written as X,,,{} then CRLF twice;
      // times use the round-trip o format.
      _streamWriter.Write(record.RecordType + "," + record.RecordId + "," + (!record.RecordTime.HasValue ? "" : record.RecordTime.Value.ToString("o", NumberFormatInfo.InvariantInfo)) + "," + record.Json + "\r\n\r\n");
    }

    public void Dispose()
    {
      if (_isDisposed)
      {
        return;
      }
      _isDisposed = true;
      _streamWriter.Dispose();
    }
  }
}
