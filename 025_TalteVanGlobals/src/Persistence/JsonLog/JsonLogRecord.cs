/*
 * Holds one log entry as a type, an optional id, an optional UTC time and a compact JSON string,
 * and none of these change after construction. Every convenience constructor funnels into the
 * four-argument string form, serializing a PropertyBag or IPropertyBagSerializable to compact JSON
 * first. All values therefore pass the same validation, which keeps a record writable as one
 * comma-separated line.
 */
using System;

namespace TalteVan.Globals.Persistence.JsonLog
{
    public class JsonLogRecord
    {
        /// <summary>
        /// Overloads without an id or time pass null for them, which means absent.
        /// </summary>
        public JsonLogRecord(string recordType, IPropertyBagSerializable serializable) 
            : this(recordType, null, null, serializable)
        {
        }

        public JsonLogRecord(string recordType, string recordId, DateTime? recordTime, IPropertyBagSerializable serializable) 
            : this(recordType, recordId, recordTime, serializable.Serialize().ToCompactString())
        {
        }

        public JsonLogRecord(string recordType, PropertyBag propertyBag) 
            : this(recordType, null, null, propertyBag)
        {
        }

        public JsonLogRecord(string recordType, string recordId, DateTime? recordTime, PropertyBag propertyBag) 
            : this(recordType, recordId, recordTime, propertyBag.ToCompactString())
        {
        }

        public JsonLogRecord(string recordType, string compactJson) 
            : this(recordType, null, null, compactJson)
        {
        }

        public JsonLogRecord(string recordType, string recordId, string compactJson) 
            : this(recordType, recordId, null, compactJson)
        {
        }

        public JsonLogRecord(string recordType, DateTime? recordTime, string compactJson)
            : this(recordType, null, recordTime, compactJson)
        {
        }

        /// <summary>
        /// These checks match how JsonLogReader parses a line: type and id are split off at commas,
        /// and a record ends at CR or NL, so those characters would break the layout. Quotes are
        /// refused in type and id too. The JSON may contain commas because it is the last field.
        /// </summary>
        public JsonLogRecord(string recordType, string recordId, DateTime? recordTime, string compactJson)
        {
            // We support a userdefined record type but it might not contain "," or quote or CR or NL
            if (recordType.Contains(",") || recordType.Contains("\"") || recordType.Contains("\r") ||
                recordType.Contains("\n"))
            {
                throw new ArgumentException();
            }

            // We support a userdefined record id but it might not contain "," or quote or CR or NL
            if (recordId != null)
            {
                if (recordId.Contains(",") || recordId.Contains("\"") || recordId.Contains("\r") || recordId.Contains("\n"))
                {
                    throw new ArgumentException();
                }
            }

            // Record time must be UTC
            if (recordTime != null)
            {
                // Only Kind Utc passes. A Local or Unspecified value throws even if it holds the
                // right instant.
                if (recordTime.Value.Kind != DateTimeKind.Utc)
                {
                    throw new ArgumentException();
                }
            }

            // We support any json but it might not contain CR or NL
            if (compactJson.Contains("\r") || compactJson.Contains("\n"))
            {
                throw new ArgumentException();
            }

            // A null recordId or recordTime is stored as is.
            RecordType = recordType;
            RecordId = recordId;
            RecordTime = recordTime;
            Json = compactJson;
        }

        public string RecordType { get; }
        public string RecordId { get; }
        public DateTime? RecordTime { get; }
        public string Json { get; }
    }
}
