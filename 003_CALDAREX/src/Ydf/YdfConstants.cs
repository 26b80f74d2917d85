/*
 * Constants for a record format: a marker and a version, identifier limits (0 invalid, 1–199
 * valid), three fixed record sizes, control frame codes 200–204 and two flag bits, 0x80 and 0x40.
 */
namespace CALDAREX.Ydf
{
    public class YdfConstants
    {
        public const int SifMarker = 0xe1;
        public const int SifVersion = 2;

        public const ushort InvalidSin = 0;
        public const ushort MinValidSin = 1;
        public const ushort MaxValidSin = 199;

        public const int Ydf_FieldInfo_Size = 44;
        public const int Ydf_SampleStructure_Size = 53;
        public const int Ydf_ChildTableControlRecord_Size = 10;

        public const int Ydf_ControlFrameStart = 0xC8; // 200 dec
        public const int Ydf_MaxValidFrameCode = 0xCC; // 204 dec

        public const uint Ydf_SubSampleFlag = 0x80;
        public const uint Ydf_ExternalSubSampleFlag = 0x40;
    }
}
