// Stands in for Microsoft.WindowsCE.Forms (the .NET Compact Framework's LogFont), which only
// exists on Windows CE devices. The class has the LOGFONT layout, so System.Drawing's
// Font.FromLogFont reads it on the desktop as well.
using System.Runtime.InteropServices;

namespace Microsoft.WindowsCE.Forms
{
    public enum LogFontPrecision : byte
    {
        Default = 0,
        Raster = 6
    }

    public enum LogFontQuality : byte
    {
        Default = 0,
        ClearType = 5
    }

    public enum LogFontWeight
    {
        Normal = 400,
        Bold = 700
    }

    [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class LogFont
    {
        public int Height;
        public int Width;
        public int Escapement;
        public int Orientation;
        public LogFontWeight Weight;
        public byte Italic;
        public byte Underline;
        public byte StrikeOut;
        public byte CharSet;
        public LogFontPrecision OutPrecision;
        public byte ClipPrecision;
        public LogFontQuality Quality;
        public byte PitchAndFamily;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string FaceName;
    }
}
