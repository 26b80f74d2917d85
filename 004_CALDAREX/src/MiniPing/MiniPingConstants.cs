namespace CALDAREX.MiniPing
{

    /// <summary>
    /// Constants for the MiniPing protocol.
    /// </summary>
    public static class MiniPingConstants
    {
        public const string SysInfoCmd = "MiniPing_SysInfo";

        /// <summary>
        /// First byte of each packet
        /// </summary>
        public const byte Sig0x23 = 35;

        /// <summary>
        /// Current version of MiniPing
        /// </summary>
        public const byte CurrentVersion = 0x03;

        /// <summary>
        /// Maximum beam count logged by MiniPing. If more beams than this are received on sampling, the sample is logged as broken.
        /// </summary>
        public const int MaxBeams = 10;

        public const byte AmpFormatSnr = 0x01;
        public const byte AmpFormatRaw = 0x00;

        /// <summary>
        /// Values are in milliseconds: 3000 for a response and 9000 for a ping run.
        /// </summary>
        public const int ResponseTimeoutMs = 3 * 1000; // 3 seconds.
        public const int RunPingTimeoutMs = 9 * 1000; // 9 seconds.
    }
}
