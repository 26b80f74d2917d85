/*
 * YDFF format versions, item types and markers. Each YdffItemType reappears under the same name
 * and value in YdffMarker. YdffMarker adds data, section and child-table markers within 0xACA0 to
 * 0xACAB, plus two Virtual_ markers at 0xFCA0 and 0xFCA1.
 */
namespace CALDAREX.Ydff
{
    public enum YdffFormatVersion
    {
        Default = 0,
        YdffYdfPeldetroV6ExperimentalWithCompression = 6,
        YdffYdfV10ExperimentalWithIntegrity = 10,
    }

    public enum YdffItemType
    {
        HeaderItem = 0xACA0,
        OtherItem = 0xACA4,
        LogMessage = 0xACA8,
        PeldetroStructureDef = 0xACA9,
        YdfFrame2 = 0xACAB,
    }

    public enum YdffMarker
    {
        HeaderItem = 0xACA0,
        DataItem = 0xACA1,
        DataSectionBegin = 0xACA2,
        DataSectionEnd = 0xACA3,
        OtherItem = 0xACA4,
        ChildTableStart = 0xACA5,
        ChildTableEnd = 0xACA6,
        OtherItemEx = 0xACA7,
        LogMessage = 0xACA8,
        PeldetroStructureDef = 0xACA9,
        YdfFrameItem1Obsolete = 0xACAA,
        YdfFrame2 = 0xACAB,
        Virtual_StartSection = 0xFCA0,
        Virtual_UnknownData = 0xFCA1,
    }
}
