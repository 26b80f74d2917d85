// Writes the PELDETRO definition resources that CALDAREX embeds as C4.Peldetro.<file> (see
// CALDAREX.csproj), in the format PeldetroV6ResourceCodec reads. Run in this folder after a build:
//   mcs -r:../../bin/Debug/CALDAREX.dll -out:/tmp/make-resources.exe make-resources.cs
//   MONO_PATH=../../bin/Debug mono /tmp/make-resources.exe
using System.IO;
using CALDAREX.Peldetro;

static class MakeResources
{
    public static PeldetroMemberDef M(string name, PeldetroDataType type, string unit = "", ushort size = 0) { return new PeldetroMemberDef(name, new PeldetroType(type, unit, 1, size), 0); }
    public static PeldetroMemberDef A(string name, PeldetroDataType type, ushort count, string unit = "") { return new PeldetroMemberDef(name, new PeldetroArrayType(new PeldetroType(type, unit), count), 0); }
    public static PeldetroStructureType S(string name, string alias, params PeldetroMemberDef[] members) { return new PeldetroStructureType(name, alias, members); }
    public static void Save(string file, params PeldetroStructureType[] types) { var set = new PeldetroTypeSet(); foreach (var t in types) set.Add(t); File.WriteAllBytes(file, PeldetroV6ResourceCodec.Encode(set).ToByteArray()); }

    static void Main()
    {
        // Header structures of version 2 FlowTracker files, with the fields the FlowTracker1 reader reads.
        Save("FlowTracker.bin",
            S("SystemInformation", "",
                M("SerialNumber", PeldetroDataType.FixedString, "", 16),
                M("FirmwareVersion", PeldetroDataType.Word),
                M("NumberOfBeams", PeldetroDataType.Byte),
                A("NominalNoise", PeldetroDataType.Word, 3, "count"),
                M("MaxSpikePercent", PeldetroDataType.Byte),
                M("MaxVelocityAngle", PeldetroDataType.Byte),
                M("UncertaintyMethod", PeldetroDataType.Byte)),
            S("Setup", "",
                M("SiteName", PeldetroDataType.FixedString, "", 32),
                M("Operator", PeldetroDataType.FixedString, "", 32),
                M("CommentLine3", PeldetroDataType.FixedString, "", 32),
                M("AveragingInterval", PeldetroDataType.ShortReal, "s"),
                M("SamplesPerBurst", PeldetroDataType.Word),
                M("SNRThreshold", PeldetroDataType.ShortReal, "dB"),
                M("StdErrorThreshold", PeldetroDataType.ShortReal, "m/s"),
                M("MaxDepthChange", PeldetroDataType.ShortReal, "%"),
                M("MaxLocationChange", PeldetroDataType.ShortReal, "%"),
                M("MaxSectionQ", PeldetroDataType.ShortReal, "%"),
                M("SixTenthsMethodDepth", PeldetroDataType.ShortReal, "m"),
                M("UserSalinity", PeldetroDataType.ShortReal, "ppt"),
                M("DischargeMethod", PeldetroDataType.Byte),
                M("DischargeReference", PeldetroDataType.Byte),
                M("KeypadMode", PeldetroDataType.Byte),
                M("MethodsDisplayed", PeldetroDataType.Byte)));

        // YCP packets named "type.subtype": the info requests YcpMaster sends (1.1 software, 1.3
        // calibration, 1.5 system info), ASCII (6.0) and raw binary (7.0) data, and the commands
        // the library sends, with the parameters it sends them with.
        Save("ycpStructures.bin",
            S("1.1", ""),
            S("1.3", ""),
            S("1.5", ""),
            S("6.0", "", M("line", PeldetroDataType.String)),
            S("7.0", "", A("data", PeldetroDataType.Byte, 1)),
            S("2.systemaccess", "", M("code", PeldetroDataType.String)),
            S("2.resetCfg", ""),
            S("2.SetStreamTiming", "", M("streamId", PeldetroDataType.Word), M("sampleDuration", PeldetroDataType.DWord), M("timeBetweenSamples", PeldetroDataType.DWord)),
            S("2.FlsReadFirmware", "", M("name", PeldetroDataType.String)));

        // S24 modem packets the library sends (YCP type 126): 1 modem info, 31 host ready.
        Save("taltevan24_packets.bin",
            S("126.1", ""),
            S("126.31", ""));
    }
}
