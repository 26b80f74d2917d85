namespace CALDAREX.MiniPing
{
    public static class MiniPingConstants
    {
        public const string SysInfoCmd = "MiniPing_SysInfo";
        /// <summary>
        /// The name gives the value, 0x23.
        /// </summary>
        public const byte Sig0x23 = 0x23;
        public const byte CurrentVersion = 3;
        public const int MaxBeams = 10;
        /// <summary>
        /// SNR is 1 and raw is 0, so a zeroed format byte means raw dB.
        /// </summary>
        public const byte AmpFormatSnr = 1; // Amplitudes in SNR value (like YPC V4 data bin amps)
        public const byte AmpFormatRaw = 0; // RAW amplitudes in dB
        public const int ResponseTimeoutMs = 3000; // used for VerifyPrestart, system info and other non-DoPing commands
        /// <summary>
        /// Three times ResponseTimeoutMs, since one ping averages several readings.
        /// </summary>
        public const int RunPingTimeoutMs = 9000; // timeout for doing one miniping sample (average EchoMax values).
    }
}
