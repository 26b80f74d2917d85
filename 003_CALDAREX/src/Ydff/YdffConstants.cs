/*
 * Shared YDFF format constants: a 2^26-byte (67,108,864) item size limit, header item names, the
 * signature string, marker range bounds, current version 3 and the fixed 76-byte V3 start section
 * size.
 */
namespace CALDAREX.Ydff
{
    public class YdffConstants
    {
        public const int MaxItemSize = (1 << 26);

        public const string YDFF_HEADER_PELDETRO_DEFS_RESOURCE = "PELDETRO_DEFS_RESOURCE";
        public const string YDFF_HEADER_SAMPLE_INFO = "SampleInfo";
        public const string YDFF_SIGNATURE_STRING = "YDFF";

        public const YdffMarker Ydff_MarkerBegin = YdffMarker.HeaderItem;
        public const YdffMarker Ydff_MarkerEnd = YdffMarker.YdfFrame2;

        public const int YDFF_CURRENT_VERSION = 3;

        public const int startSectionSizeV3 = 76;
    }
}
