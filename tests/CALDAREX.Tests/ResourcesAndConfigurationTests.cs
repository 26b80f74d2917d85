/*
 * Covers two paths. One turns ASCII command text into YCP packets and loads Peldetro type sets
 * from resources. The other writes Peldetro structures to an INI file and reads them back. The INI
 * tests save a structure list, change or keep the text, and load it against the same list with an
 * error callback. The loaded values must land in new values and leave the originals as they were.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALDAREX.Peldetro;
using CALDAREX.Systems.Taltevan;
using CALDAREX.Ycp;
using Xunit;

namespace CALDAREX.Tests
{
    public class ResourcesAndConfigurationTests
    {
        [Fact]
        public void AsciiCommandsAreEncodedFromTheShippedPacketDefinitions()
        {
            // BIN sends its numeric arguments as raw bytes in packet type 7, and the trailing CR
            // LF is accepted.
            YcpPacket raw = AsciiToYcpTranslator.Translate("BIN 1 2 250\r\n");
            Assert.Equal(7, raw.Type);
            Assert.Equal(new byte[] { 1, 2, 250 }, raw.Data.UsedBuffer.ToByteArray());

            YcpPacket timing = AsciiToYcpTranslator.Translate("SetStreamTiming 0 500 1000");
            Assert.True(timing.IsCommand);
            // With the 15-character name this is 2 + 15 + 1 + 2 + 4 + 4 = 28 bytes: the name with
            // its surrounding bytes, then 2 bytes for the 0 and 4 bytes each for 500 and 1000.
            Assert.Equal(2 + "SetStreamTiming".Length + 1 + 2 + 4 + 4, timing.Data.UsedBuffer.Length);

            // The name=value form becomes a Set command, and the parameter type is String even
            // though 9600 looks numeric.
            YcpPacket set = AsciiToYcpTranslator.Translate("Port.1.Baudrate=9600");
            Assert.Equal(YcpCommandType.Set, set.CommandType);
            Assert.Equal(PeldetroDataType.String, set.ParamType);

            // A name with no packet definition fails with a C4Exception carrying
            // Ycp_UnknownCommand.
            Assert.Equal(ErrorCode.Ycp_UnknownCommand, Assert.Throws<C4Exception>(() => AsciiToYcpTranslator.Translate("NoSuchCommand 1")).Code);
            Assert.NotNull(YcpPacketDefintions.GetPacketDefinition("126.1"));

            // The FlowTracker type set loads from an embedded binary resource. Its
            // SystemInformation.NominalNoise is an array whose elements carry the unit "count",
            // and Setup.SiteName takes 32 bytes.
            PeldetroTypeSet flowTracker = PeldetroHelp.LoadPeldetroResource("FlowTracker.bin");
            Assert.Equal("count", ((PeldetroArrayType)flowTracker.FindByNameOrNull("SystemInformation")["NominalNoise"].MemberType).ElementType.UnitName);
            Assert.Equal(32, flowTracker.FindByNameOrNull("Setup")["SiteName"].MemberType.DataSize);
        }

        [Fact]
        public void ConfigurationIniRoundTripAppliesValuesToCopiesOfKnownStructures()
        {
            // A structure with a float range in metres and a three-byte array. The array proves
            // that indexed members survive the INI round trip.
            var setupType = new PeldetroStructureType("AdpSetup", "",
                new PeldetroMemberDef("range", new PeldetroType(PeldetroDataType.ShortReal, "m"), 0),
                new PeldetroMemberDef("beams", new PeldetroArrayType(new PeldetroType(PeldetroDataType.Byte), 3), 0));
            var infoType = new PeldetroStructureType("info", "", new PeldetroMemberDef("id", new PeldetroType(PeldetroDataType.Word), 0));
            var setup = new PeldetroValue(setupType);
            setup["range"].Set(12.5f);
            setup["beams"][2].Set((byte)4);
            var info = new PeldetroValue(infoType);
            var structs = new PeldetroStructureList { setup, info };
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationLoader.SaveConfigurationStructsToIniFile(path, structs);
                // The file text is changed to 7.25 between saving and loading, so the loaded value
                // can only have come from the file.
                string ini = File.ReadAllText(path).Replace("range=12.5", "range=7.25");
                // An extra section whose name matches no known structure is appended.
                File.WriteAllText(path, ini + "[unknown]\r\nid=3\r\n");
                var errors = new List<ErrorInfo>();

                // The original list is passed in, and problems go to errors.Add.
                PeldetroStructureList loaded = ConfigurationLoader.LoadConfigurationStructsFromIniFile(path, structs, errors.Add);

                Assert.Equal(7.25f, loaded.FindStructByName("AdpSetup")["range"].Get<float>());
                Assert.Equal(4, loaded.FindStructByName("AdpSetup")["beams"][2].Get<byte>());
                // The original value still holds 12.5, so loading filled copies and did not write
                // into the structures passed in.
                Assert.Equal(12.5f, setup["range"].Get<float>());
                // The loaded list comes back in this order, which differs from the order saved.
                Assert.Equal(new[] { "info", "AdpSetup" }, loaded.Select(v => v.StructTypeName));
                // The unknown section produces no error callback.
                Assert.Empty(errors);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigurationIniKeepsAnAfternoonTime()
        {
            // A Time64 member stores a date and time.
            var clockType = new PeldetroStructureType("Clock", "", new PeldetroMemberDef("start", new PeldetroType(PeldetroDataType.Time64), 0));
            var clock = new PeldetroValue(clockType);
            // 15:30 checks that the hour is kept as 15 and not folded into a 12-hour clock.
            var start = new DateTime(2021, 6, 1, 15, 30, 0);
            clock["start"].Set(start);
            var structs = new PeldetroStructureList { clock };
            string path = Path.GetTempFileName();
            try
            {
                ConfigurationLoader.SaveConfigurationStructsToIniFile(path, structs);
                // Any error reported while loading fails the test at once.
                PeldetroStructureList loaded = ConfigurationLoader.LoadConfigurationStructsFromIniFile(path, structs, e => Assert.Fail(e.ToString()));
                Assert.Equal(start, loaded.FindStructByName("Clock")["start"].Get<DateTime>());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
