/*
 * Reads a Ydff file into nested PropertyBag objects. ParseYdffFile opens the file, reads a
 * DataSession from its header and data, and then passes the session's instrument info, sensor
 * structures and tables to three converters. Structures are walked recursively, and table rows are
 * converted field by field, including substructures and one level of per-row bursts. Every scalar
 * value passes through GetOutputType, which maps the Peldetro data type, unit name and unit
 * multiplier to one of five PropertyBag value kinds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CALDAREX;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.Framework.Utilities
{
  public static class C4Helper
  {
    public static PropertyBag ParseYdffFile(string path)
    {
      try
      {
        var propertyBag = new PropertyBag();

        DataSession dataSession;
        // Both readers work on the one StreamWrapper, and the three conversions below use only the
        // DataSession already read, so they run after the streams are closed.
        using (var stream = File.OpenRead(path))
        using (var fileStream = new StreamWrapper(stream))
        {
          var ydffDataReader = new YdffDataReader(fileStream);
          dataSession = ydffDataReader.ReadHeader();
          ydffDataReader.ReadData();

          IFileStream rawFileStream = fileStream;
          var ydffReader = new YdffReader(rawFileStream);
          ydffReader.ReadHeader();
          var newItems = ydffReader.ReadDataSection();
          foreach (var ydffItem in newItems)
            if (ydffItem.Marker == YdffMarker.SessionEncryptionMarker)
              ydffItem.RawData.ToByteArray();
        }

        propertyBag.SetPropertyBag("InstrumentInfo", ParseInstrumentInfo(dataSession.InstrumentInfo));
        propertyBag.SetPropertyBag("Structures", ParseStructures(dataSession.SensorStructures));
        propertyBag.SetPropertyBag("Tables", ParseTables(dataSession.Tables));
        return propertyBag;
      }
      catch (Exception ex)
      {
        // Exceptions that IsCommonException accepts are wrapped in an IOException naming the path,
        // and any other exception is rethrown unchanged.
        if (!ex.IsCommonException())
          throw;
        throw new IOException("Could not parse file: " + path, ex);
      }
    }

    public static PropertyBag ParseInstrumentInfo(InstrumentInfo instrumentInfo)
    {
      var propertyBag = new PropertyBag();

      propertyBag.SetString("InstrumentFullName", instrumentInfo.InstrumentFullName);
      propertyBag.SetString("InstrumentFamily", instrumentInfo.InstrumentFamily);
      propertyBag.SetString("InstrumentType", instrumentInfo.InstrumentType);
      propertyBag.SetString("InstrumentSubType", instrumentInfo.InstrumentSubType);
      propertyBag.SetInt("InstrumentVersion", (int) instrumentInfo.InstrumentVersion);
      propertyBag.SetString("SerialNumber", instrumentInfo.SerialNumber);
      // SpecifyKind only relabels the start time as UTC, and the clock value itself is not
      // converted.
      propertyBag.SetDateTime("StartTime", DateTime.SpecifyKind(instrumentInfo.StartTime, DateTimeKind.Utc));

      return propertyBag;
    }

    public static PropertyBag ParseStructures(PeldetroStructureList structures)
    {
      var propertyBag = new PropertyBag();

      // Only top-level values that are structures are kept, each keyed by its structure type name.
      foreach (var peldetroValue in structures)
        if (peldetroValue.IsStructure)
          ParseStructuresProcessItem(propertyBag, ((PeldetroStructureType) peldetroValue.Type).TypeName, peldetroValue);

      return propertyBag;
    }

    private static void ParseStructuresProcessItem(PropertyBag propertyBag, string name, PeldetroValue value)
    {
      if (value.IsNull)
      {
        propertyBag.SetString(name, null);
        return;
      }
      if (value.IsSimpleValue)
      {
        // A unit name is appended in parentheses, so a field Depth with unit m is stored as "Depth
        // (m)".
        var fieldName = name + (value.Type.UnitName.StringIsNullOrWhiteSpace() ? "" : " (" + value.Type.UnitName + ")");
        var outputType = GetOutputType(value.Type);
        switch (outputType)
        {
          case OutputType.Integer:
            propertyBag.SetInt(fieldName, value.Get<int>(value.Type.UnitName));
            break;
          case OutputType.Long:
            propertyBag.SetLong(fieldName, value.Get<long>(value.Type.UnitName));
            break;
          case OutputType.Double:
            propertyBag.SetDouble(fieldName, value.Get<double>(value.Type.UnitName));
            break;
          case OutputType.DateTime:
            // Date-time values are stored with Unspecified kind rather than being assumed to be
            // UTC.
            propertyBag.SetDateTimeWithUnspecifiedKind(fieldName,
              DateTime.SpecifyKind(value.Get<DateTime>(value.Type.UnitName), DateTimeKind.Unspecified));
            break;
          case OutputType.String:
            propertyBag.SetString(fieldName, value.Get<string>(value.Type.UnitName));
            break;
          default:
            throw new NotImplementedException();
        }
        return;
      }
      // Composite values become a nested bag with each member converted under its own name, so the
      // nesting depth follows the structure.
      var subPropertyBag = new PropertyBag();
      for (var ix = 0; ix < value.Count; ix++)
        ParseStructuresProcessItem(subPropertyBag, value.Name(ix), value[ix]);
      propertyBag.SetPropertyBag(name, subPropertyBag);
    }

    public static PropertyBag ParseTables(YdfTable[] tables)
    {
      var propertyBag = new PropertyBag();

      foreach (var ydfTable in tables)
      {
        var tableCached = ydfTable;
        // The lambda returns the bursts of row ix in this table, and passing it here lets each row
        // pick up its burst tables.
        ParseTablesProcessItem(propertyBag, tableCached.TableData, ix => tableCached[ix].Bursts);
      }

      return propertyBag;
    }

    /// <summary>
    /// Converts each row of a table into one PropertyBag and stores the list under the table name.
    /// For bursts, getBurstsFunc is null, so bursts are not searched for bursts of their own.
    /// </summary>
    private static void ParseTablesProcessItem(PropertyBag propertyBag, YdfTableData table, Func<int, YdfTableData[]> getBurstsFunc)
    {
      var tableArray = new List<PropertyBag>();

      for (var i = 0; i < table.SampleCount; i++)
      {
        var propertyBag1 = new PropertyBag();

        // Index -1 handles the main structure, whose fields go straight into the row bag without a
        // prefix. Each later index handles a substructure, whose fields are read as "Name.Field"
        // and stored in a nested bag under the substructure name. With no substructures, only the
        // -1 pass runs.
        for (var subIx = -1; subIx < (table.Structure.SubStructures == null ? 0 : table.Structure.SubStructures.Length); subIx++)
        {
          string fieldPrefix;
          YdfSampleStructure structure;
          if (subIx < 0)
          {
            structure = table.Structure;
            fieldPrefix = "";
          }
          else
          {
            structure = table.Structure.SubStructures[subIx];
            fieldPrefix = structure.Name + ".";
          }

          var propertyBag2 = subIx < 0 ? propertyBag1 : new PropertyBag();

          foreach (var field in structure.Fields)
          {
            // Reads one element of an array field, and the lambda captures the current row and
            // field.
            Func<int, PeldetroVariant> readFieldElement = ix => table[i].ReadField(fieldPrefix + field.Name, field.UnitName, ix);

            // process string name
            var fieldName = field.Name + (field.UnitName.StringIsNullOrWhiteSpace() ? "" : " (" + field.UnitName + ")");

            // process the type
            var outputType = GetOutputType(field.DataType, field.UnitName, field.UnitsMultiplier);

            // process values
            if (field.ElementCount == 1)
            {
              var value = table[i].ReadField(fieldPrefix + field.Name, field.UnitName);
              switch (outputType)
              {
                case OutputType.Integer:
                  propertyBag2.SetInt(fieldName, (int) value);
                  break;
                case OutputType.Long:
                  propertyBag2.SetLong(fieldName, (long) value);
                  break;
                case OutputType.Double:
                  propertyBag2.SetDouble(fieldName, (double) value);
                  break;
                case OutputType.DateTime:
                  propertyBag2.SetDateTimeWithUnspecifiedKind(fieldName,
                    DateTime.SpecifyKind((DateTime) value, DateTimeKind.Unspecified));
                  break;
                case OutputType.String:
                  propertyBag2.SetString(fieldName, (string) value);
                  break;
                default:
                  throw new NotImplementedException();
              }
            }
            else
            {
              // Multi-element fields are read element by element, from 0 to ElementCount minus
              // one, and stored as arrays.
              var values = Enumerable.Range(0, field.ElementCount).Select(readFieldElement).ToArray();
              switch (outputType)
              {
                case OutputType.Integer:
                  propertyBag2.SetIntArray(fieldName, values.Select(v => (int) v).ToArray());
                  break;
                case OutputType.Double:
                  propertyBag2.SetDoubleArray(fieldName, values.Select(v => (double) v).ToArray());
                  break;
                case OutputType.Long:
                  propertyBag2.SetDoubleArray(fieldName, values.Select(v => (double) v).ToArray());
                  break;
                case OutputType.DateTime:
                  // Date-time arrays are stored as strings in the round-trip "o" format, without
                  // an offset because the kind is Unspecified.
                  propertyBag2.SetStringArray(fieldName,
                    values.Select(v => DateTime.SpecifyKind((DateTime) v, DateTimeKind.Unspecified).ToString("o", DateTimeFormatInfo.InvariantInfo)).ToArray());
                  break;
                case OutputType.String:
                  propertyBag2.SetStringArray(fieldName, values.Select(v => (string) v).ToArray());
                  break;
                default:
                  throw new NotImplementedException();
              }
            }
          }

          if (subIx >= 0)
            propertyBag1.SetPropertyBag(structure.Name, propertyBag2);
        }

        // Burst tables are converted into the row bag itself, each as a list under the burst table
        // name.
        if (getBurstsFunc != null)
          foreach (var burst in getBurstsFunc(i))
            ParseTablesProcessItem(propertyBag1, burst, null);

        tableArray.Add(propertyBag1);
      }

      propertyBag.SetPropertyBagList(table.Name, tableArray);
    }
    
    /// <summary>
    /// The five kinds of value a field can be stored as in a PropertyBag.
    /// </summary>
    private enum OutputType
    {
      Integer,
      Long,
      Double,
      DateTime,
      String,
    }

    private static OutputType GetOutputType(PeldetroType peldetroType)
    {
      return GetOutputType(peldetroType.DataType, peldetroType.UnitName, peldetroType.UnitMultiplier);
    }

    private static OutputType GetOutputType(PeldetroDataType peldetroDataType, string unitName, double unitMultiplier)
    {
      // Only the low five bits select the base data type, and higher bits are masked off before
      // the comparisons below.
      var dataType = (PeldetroDataType)((byte) peldetroDataType & 31);
      // A field counts as scaled when its multiplier differs from 1 or it has a unit name. Units
      // named Count or Counts, in any letter case, are never treated as scaled, even with a
      // multiplier. So an UnsignedShort with unit m becomes Double, while with unit counts it
      // stays Integer.
      var hasUnitMultiplier = (unitMultiplier != 1 || !unitName.StringIsNullOrWhiteSpace()) && new[] { "Count", "Counts" }.All(un => !un.Equals(unitName, StringComparison.OrdinalIgnoreCase));
      if (dataType == PeldetroDataType.SinglePrecisionFloatingPoint
          || dataType == PeldetroDataType.DoublePrecisionFloatingPoint
          || dataType == PeldetroDataType.ExtendedPrecisionFloatingPoint)
        return OutputType.Double;
      if (dataType == PeldetroDataType.SignedLong
          || dataType == PeldetroDataType.UnsignedLong)
        return hasUnitMultiplier ? OutputType.Double : OutputType.Long;
      if (dataType == PeldetroDataType.SignedShort
          || dataType == PeldetroDataType.SignedByte
          || dataType == PeldetroDataType.UnsignedShort
          || dataType == PeldetroDataType.UnsignedByte
          || dataType == PeldetroDataType.Boolean)
        return hasUnitMultiplier ? OutputType.Double : OutputType.Integer;
      if (dataType == PeldetroDataType.DateTime)
        return hasUnitMultiplier ? OutputType.Double : OutputType.DateTime;
      // Any base type not matched above is stored as a string.
      return OutputType.String;
    }
  }
}
