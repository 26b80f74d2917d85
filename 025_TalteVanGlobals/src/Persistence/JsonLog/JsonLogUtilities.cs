/*
 * Shared JsonLog constants: default file extension, header record type name and format version.
 */
namespace TalteVan.Globals.Persistence.JsonLog
{
  public static class JsonLogUtilities
  {
    public const string DefaultFileExtension = ".jsonlog";
    public const string FormatInfoRecordType = "JsonLogFormatInfo";
    public const string FormatVersion = "0.0";
  }
}
