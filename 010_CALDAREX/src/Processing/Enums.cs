using CALDAREX.Connect.Modems;

namespace CALDAREX.Processing
{
    /// <summary>
    /// The values are implicit: Down 0, Up 1, Side 2.
    /// </summary>
    public enum SystemOrientation
    {
        Down = 0,
        Up,
        Side
    }
}

namespace CALDAREX.Connect.Modems
{
    // NOTE: These codes are framed in YCP packets with type=YcpPacketType.Taltevan24ModemPacket and sent to the modem in YCP encoding. THe modem uses YCP decoding to decode them.
    public enum Taltevan24ModemPacketType
    {
        ModemInfo = 1,
        State = 2,
        ScanEnergy = 4,
        ScanNets = 5,
        OK = 100,
        Error = 101,
        ScanResult = 102,
        RadioFrame = 212,
    };

    // NOTE: These codes are sent to the BLE modem, handled by the modem's firmware.
    public enum TaltevanBleModemPacketType
    {
        ModemInfo = 1,
        State = 2,
        Scan = 3,
        Connect = 4,
        Send = 5,
        SelectPhyRate = 7,
        TxPower = 10,
        OK = 100,
        Error = 101,
        ScanResult = 102,
        Data = 200,
        SystemStats = 201,
        ModemStats = 202,
    }

    /// <summary>
    /// Sub-codes are grouped: configuration 1 to 4, commands 20 to 34, responses 50 to 71, and data
    /// from 200.
    /// </summary>
    public enum kTaltevan24ModemSubPackets
    {
        //Configuration
        kSt24_NetConfig = 1,
        kSt24_NodeConfig = 2,
        kSt24_UartConfig = 3,
        kSt24_DiagConfig = 4,
        //Commands
        kSt24_Reset = 20,
        kSt24_Save = 21,
        kSt24_Join = 22,
        kSt24_Leave = 23,
        kSt24_NodeList = 24,
        kSt24_ScanChannels = 25,
        kSt24_ScanNets = 26,
        kSt24_GetNetState = 27,
        kSt24_StartStats = 28,
        /// <summary>
        /// Changes the UART rate of the node.
        /// </summary>
        kSt24_ChangeNodeBaud = 30,    //change node uart rate
        kSt24_HostReady = 31,
        kSt24_Pcm_PowerBooster = 32,
        kSt24_Pcm_SetGpsFixQuality = 33,
        kSt24_PairBaseRtk = 34,
        //Responses
        kSt24_Ok = 50,
        kSt24_Error = 51,
        kSt24_ChannelInfo = 60,
        kSt24_NetInfo = 61,
        kSt24_NodeInfo = 62,
        kSt24_EndScan = 63,
        kSt24_NetState = 70,
        kSt24_NetStats = 71,
        //rtk data
        kSt24_PcmBatteryData = 200,
        kSt24_PcmStats = 201,
        kSt24_GpsCommand = 202,
        kSt24_GpsResponse = 203,
        kSt24_SetTxPower = 204,
    }
}
