namespace TalteVan.Framework.Data.Probe { public static class ProbeInfoExtensions { public static bool CheckIsEmulator(this ProbeInfo probeInfo) { return probeInfo.FirmwareVersion == "0.19"; } } }
