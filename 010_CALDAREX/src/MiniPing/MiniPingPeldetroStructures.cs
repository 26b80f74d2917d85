/*
 * Defines three PELDETRO structures for configuration, ping information and system information.
 * The ToPeldetroStructure overloads fill a PeldetroValue of each from the matching MiniPing
 * object. Per-beam members are fixed arrays of MaxBeams elements. Configuration and ping
 * information each hold an array of nested beam structures, while system information holds three
 * parallel arrays. Values are set member by member through the name indexer, so each name used
 * there must match one declared in the definitions.
 */
using CALDAREX.Peldetro;

namespace CALDAREX.MiniPing
{
    /// <summary>
    /// PELDETRO structures that store the MiniPing configuration, ping information and system
    /// information in the sensor configuration of a YDFF file. Members carry the names of the
    /// fields they hold; the beam arrays have room for all 10 beams the MiniPing protocol carries.
    /// </summary>
    static class MiniPingPeldetroStructures
    {
        /// <summary>
        /// Length of every per-beam array; beams beyond it are never written.
        /// </summary>
        const ushort MaxBeams = 10;

        /// <summary>
        /// Builds a scalar member of a basic type; any call passing a PeldetroDataType resolves to
        /// this overload.
        /// </summary>
        static PeldetroMemberDef Member(string name, PeldetroDataType dataType, string unit = "")
        {
            return new PeldetroMemberDef(name, new PeldetroType(dataType, unit), 0);
        }

        /// <summary>
        /// Wraps elementType in a MaxBeams-element array. Any call passing a PeldetroType resolves
        /// to this overload, including the nested beam structures. For that reason the
        /// system-information per-beam fields wrap their data type in new PeldetroType(...).
        /// </summary>
        static PeldetroMemberDef Member(string name, PeldetroType elementType)
        {
            return new PeldetroMemberDef(name, new PeldetroArrayType(elementType, MaxBeams), 0);
        }

        /// <summary>
        /// Static fields initialize in text order, so both beam definitions must stay above
        /// defMiniPingCfg and defMiniPingInfo, which embed them. Placed below those fields, they
        /// would still be null when those fields are built.
        /// </summary>
        static readonly PeldetroStructureType defMiniPingBeamConfig = new PeldetroStructureType("MiniPingBeamConfig3", "",
            Member("receiverAttenuation", PeldetroDataType.Byte),
            Member("pulseLengthInCm", PeldetroDataType.ShortReal, "cm"),
            Member("blankLengthInCm", PeldetroDataType.ShortReal, "cm"),
            Member("rangeInCm", PeldetroDataType.ShortReal, "cm"));

        static readonly PeldetroStructureType defMiniPingBeamInfo = new PeldetroStructureType("MiniPingBeamInfo3", "",
            Member("samplesPerPing", PeldetroDataType.Word),
            Member("rangeOffsetM", PeldetroDataType.ShortReal, "m"),
            Member("rangeScaleM", PeldetroDataType.ShortReal, "m"),
            Member("countsToDbScale", PeldetroDataType.ShortReal),
            Member("countsToDbOffset", PeldetroDataType.ShortReal));

        internal static readonly PeldetroStructureType defMiniPingCfg = new PeldetroStructureType("MiniPingConfig3", "",
            Member("beamMask", PeldetroDataType.Word),
            Member("f0divider", PeldetroDataType.Word),
            Member("receiverAttenuation", PeldetroDataType.Byte),
            Member("flushTxBeforePing", PeldetroDataType.Byte),
            Member("use16bitData", PeldetroDataType.Byte),
            Member("useSineCosine", PeldetroDataType.Byte),
            Member("beamConfiguration", defMiniPingBeamConfig));

        internal static readonly PeldetroStructureType defMiniPingInfo = new PeldetroStructureType("MiniPingInfo3", "",
            Member("miniPingVersion", PeldetroDataType.Byte),
            Member("dataScale", PeldetroDataType.Word),
            Member("beamInfo", defMiniPingBeamInfo));

        internal static readonly PeldetroStructureType defMiniPingSysInfo = new PeldetroStructureType("MiniPingSysInfo", "",
            Member("miniPingVersion", PeldetroDataType.Byte),
            Member("beamCount", PeldetroDataType.Byte),
            Member("systemOrientation", PeldetroDataType.Byte),
            Member("ampMaxVal", PeldetroDataType.Short),
            Member("csMaxVal", PeldetroDataType.Short),
            Member("frequencyInKhz", new PeldetroType(PeldetroDataType.Word, "KHz")),
            Member("beamElevation", new PeldetroType(PeldetroDataType.ShortReal, "rad")),
            Member("beamAzimuth", new PeldetroType(PeldetroDataType.ShortReal, "rad")));

        /// <summary>
        /// The flag members are declared as Byte, so a bool is stored as 1 or 0.
        /// </summary>
        static byte Flag(bool value)
        {
            return (byte)(value ? 1 : 0);
        }

        internal static PeldetroValue ToPeldetroStructure(MiniPingConfig3 cfg)
        {
            var value = new PeldetroValue(defMiniPingCfg);
            // beamMask and f0divider are set as they are; only the bool fields go through Flag.
            value["beamMask"].Set(cfg.beamMask);
            value["f0divider"].Set(cfg.f0divider);
            value["receiverAttenuation"].Set(Flag(cfg.receiverAttenuation));
            value["flushTxBeforePing"].Set(Flag(cfg.flushTxBeforePing));
            value["use16bitData"].Set(Flag(cfg.use16bitData));
            value["useSineCosine"].Set(Flag(cfg.useSineCosine));
            var beams = value["beamConfiguration"];
            // Copies at most MaxBeams beams. A configuration with 12 beams writes elements 0 to 9,
            // and one with 4 writes 0 to 3, leaving the later elements unwritten.
            for (int i = 0; i < cfg.beamConfiguration.Length && i < MaxBeams; i++)
            {
                var beam = beams[i];
                beam["receiverAttenuation"].Set(Flag(cfg.beamConfiguration[i].receiverAttenuation));
                beam["pulseLengthInCm"].Set(cfg.beamConfiguration[i].pulseLengthInCm);
                beam["blankLengthInCm"].Set(cfg.beamConfiguration[i].blankLengthInCm);
                beam["rangeInCm"].Set(cfg.beamConfiguration[i].rangeInCm);
            }
            return value;
        }

        internal static PeldetroValue ToPeldetroStructure(MiniPingInfo3 info)
        {
            var value = new PeldetroValue(defMiniPingInfo);
            value["miniPingVersion"].Set(info.miniPingVersion);
            value["dataScale"].Set(info.dataScale);
            var beams = value["beamInfo"];
            for (int i = 0; i < info.beamInfo.Length && i < MaxBeams; i++)
            {
                var beam = beams[i];
                beam["samplesPerPing"].Set(info.beamInfo[i].samplesPerPing);
                beam["rangeOffsetM"].Set(info.beamInfo[i].rangeOffsetM);
                beam["rangeScaleM"].Set(info.beamInfo[i].rangeScaleM);
                beam["countsToDbScale"].Set(info.beamInfo[i].countsToDbScale);
                beam["countsToDbOffset"].Set(info.beamInfo[i].countsToDbOffset);
            }
            return value;
        }

        internal static PeldetroValue ToPeldetroStructure(MiniPingSysInfo sysInfo)
        {
            var value = new PeldetroValue(defMiniPingSysInfo);
            value["miniPingVersion"].Set(sysInfo.miniPingVersion);
            value["beamCount"].Set(sysInfo.beamCount);
            value["systemOrientation"].Set(sysInfo.systemOrientation);
            value["ampMaxVal"].Set(sysInfo.ampMaxVal);
            value["csMaxVal"].Set(sysInfo.csMaxVal);
            // The loop is bounded by beamCount rather than the array lengths. So frequencyInKhz,
            // beamElevation and beamAzimuth must each hold at least the smaller of beamCount and
            // 10 entries.
            for (int i = 0; i < sysInfo.beamCount && i < MaxBeams; i++)
            {
                value["frequencyInKhz"][i].Set(sysInfo.frequencyInKhz[i]);
                value["beamElevation"][i].Set(sysInfo.beamElevation[i]);
                value["beamAzimuth"][i].Set(sysInfo.beamAzimuth[i]);
            }
            return value;
        }
    }
}
