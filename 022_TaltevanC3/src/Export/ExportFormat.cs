/*
 * Lists the two export formats, Ascii and Matlab, with values 0 and 1.
 */
namespace Taltevan.C3.Export
{
    public enum ExportFormat { Ascii, Matlab }
}
