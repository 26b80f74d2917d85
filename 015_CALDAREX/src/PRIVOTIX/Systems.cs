/*
 * Holds named constants: byte coordinate-frame codes and integer sample limits and markers, with
 * no logic.
 */
namespace CALDAREX.PRIVOTIX
{
    public static class COORDINATES
    {
        public const byte COOR_BEAM = 0;
        public const byte COOR_INST = 1;
        public const byte COOR_BOAT = 2;
        public const byte COOR_ENU = 3;
    }

    public static class Constants
    {
        public const int M9SAMPLE_VERSION = 0;
        /// <summary>
        /// Four, matching the beam1 to beam4 field groups in M9Sample.
        /// </summary>
        public const int N_BEAMS = 4;
        public const int N_CELLS = 200;
        public const int BADCELL = -32768;
    }
}
