/*
 * Reads a line-based log where each non-blank line holds four comma-separated fields (type, id,
 * time and compact JSON) and turns each line into a JsonLogRecord. _nextRecord holds one record of
 * lookahead, filled by ReadInternal. Read returns the buffered record and fetches the next one, so
 * EndOfStream only checks whether that buffer is null. The first record must be a format header,
 * and the constructor checks it.
 */
using System;
using System.Globalization;
using System.IO;

namespace TalteVan.Globals.Persistence.JsonLog
{
    public sealed class JsonLogReader : IDisposable
    {
        private readonly StreamReader _streamReader;
        /// <summary>
        /// Lookahead record, which is null once no non-blank lines remain.
        /// </summary>
        private JsonLogRecord _nextRecord;
        private bool _isDisposed;

        public JsonLogReader(string path) : this(PortableIO.FileOpenRead(path))
        {
        }

        public JsonLogReader(Stream stream)
        {
            // The lookahead is filled before the header check, so the Read below returns the first
            // non-blank line and already buffers the second. A log holding only a header is at end
            // of stream straight after construction.
            _streamReader = new StreamReader(stream);

            // First get the next non-empty record
            _nextRecord = ReadInternal();
            // Then a second - this is the header
            var header = Read();
            if (header == null)
            {
                throw new IOException("JsonLog reader error - invalid data");
            }
            if (header.RecordType != "JsonLogFormatInfo")
            {
                throw new IOException("JsonLog reader error - invalid data");
            }
            // A header id of exactly "0.0" is required, and a blank id (read as null) also fails.
            if (header.RecordId != "0.0")
            {
                throw new IOException("JsonLog reader error - invalid data");
            }
        }

        public bool EndOfStream => _nextRecord == null;

        /// <summary>
        /// Returns null at end of stream.
        /// </summary>
        public JsonLogRecord Read()
        {
            var record = _nextRecord;
            _nextRecord = ReadInternal();
            return record;
        }

        private JsonLogRecord ReadInternal()
        {
            // Whitespace-only lines are skipped, and running out of lines yields null.
            while (!_streamReader.EndOfStream)
            {
                var line = _streamReader.ReadLine();
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // Split the record into comma separated fields
                    var fields = line.Split(new[] {','}, 4);
                    // The split stops at four parts so commas inside the JSON stay in the last
                    // field: "Evt, 7, , {"a":1,"b":2}" gives "Evt", "7", an empty time and the
                    // whole object.
                    if (fields.Length != 4)
                    {
                        throw new IOException("JsonLog reader error - invalid data");
                    }

                    // Get the type
                    var recordType = fields[0].Trim();
                    if (string.IsNullOrWhiteSpace(recordType))
                    {
                        throw new IOException("JsonLog reader error - invalid data");
                    }

                    // Get the id
                    var recordId = fields[1].Trim();
                    // A blank id is allowed and is stored as null.
                    if (string.IsNullOrWhiteSpace(recordId))
                    {
                        recordId = null;
                    }

                    // Attempt to parse the record time (it has been formatted as round-trip UTC).
                    var recordTimeString = fields[2].Trim();
                    DateTime? recordTime = null;
                    // A missing or unparsable time is not an error, and the record just gets a
                    // null time. AdjustToUniversal gives a parsed value Kind Utc, which
                    // JsonLogRecord requires.
                    if (DateTime.TryParseExact(
                        recordTimeString, "o",
                        DateTimeFormatInfo.InvariantInfo,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                        out var recordTimeParsed))
                    {
                        recordTime = recordTimeParsed;
                    }

                    // Get the compact json string for the record
                    var compactJson = fields[3].Trim();
                    if (string.IsNullOrWhiteSpace(compactJson))
                    {
                        throw new IOException("JsonLog reader error - invalid data");
                    }

                    // Construct the actual record
                    try
                    {
                        return new JsonLogRecord(recordType, recordId, recordTime, compactJson);
                    }
                    catch (Exception e)
                    {
                        // Validation failures from the record constructor surface as IOException,
                        // with the original as the inner exception.
                        throw new IOException("JsonLog reader error - invalid data", e);
                    }
                }
            }
            // No more record - signal EOF
            return null;
        }

        public void Dispose()
        {
            // Repeated calls do nothing, and disposing the StreamReader also closes the stream it
            // wraps.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            _streamReader.Dispose();
        }
    }
}
