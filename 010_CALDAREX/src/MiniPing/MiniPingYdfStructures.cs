/*
 * Builds the YDF sample layout used when pings are recorded. A parent "Pings" structure holds the
 * sample number and time, and one child burst structure is added for each beam enabled in the
 * config mask. The writer finds each beam's burst by the same id, SIN_PING_DATA_0 plus the beam
 * index, so the two must stay in step. Whether a burst carries only amplitude or also sine and
 * cosine follows useSineCosine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALDAREX.Collections;
using CALDAREX.Ydf;
using CALDAREX.Peldetro;

namespace CALDAREX.MiniPing
{
    /// <summary>
    /// Class that can construct YDF structures for storing raw ping data to YDFF file.
    /// </summary>
    class MiniPingYdfStructures
    {
        const ushort MINI_PING_MAX_BEAMS = 10;
        const byte SIN_PING_HEADER = 0x01;
        /// <summary>
        /// Works out to 0 + 100 + 1 = 101, so beam 3's burst gets id 104.
        /// </summary>
        internal const ushort SIN_PING_DATA_0 = 0x00 + 100 + SIN_PING_HEADER;

        internal static YdfFieldInfo[] fieldsMaster = new YdfFieldInfo[]{
            new YdfFieldInfo("SampleNumber", PeldetroDataType.DWord, "", 1/*Scale*/),
            new YdfFieldInfo("SampleTime", PeldetroDataType.Time64, "", 1/*Scale*/)
        };

        /// <summary>
        /// These field names must match the names MiniPingWriter writes for each burst sample.
        /// </summary>
        internal static YdfFieldInfo[] fieldsBurstCSA = new YdfFieldInfo[]{
            new YdfFieldInfo("Cosine", PeldetroDataType.Char, "", 1/*Scale*/),
            new YdfFieldInfo("Sine", PeldetroDataType.Char, "", 1/*Scale*/),
            new YdfFieldInfo("Amp", PeldetroDataType.Byte, "", 1/*Scale*/)
        };
        internal static YdfFieldInfo[] fieldsBurstA = new YdfFieldInfo[]{
            new YdfFieldInfo("Amp", PeldetroDataType.Byte, "", 1/*Scale*/)
        };

        public static YdfSampleStructure MakeSampleStructure(
            MiniPingInfo3 pingInfo)
        {
            var flds = fieldsBurstA;
            if (pingInfo.cfg.useSineCosine)
                flds = fieldsBurstCSA;

            var childStructures = new List<YdfSampleStructure>();
            for (int i = 0; i < pingInfo.beamInfo.Length; i++)
            {
                // Beams with a clear mask bit get no child structure; the writer skips them
                // because their amplitude arrays are null.
                if ((pingInfo.cfg.beamMask & (1 << i)) != 0)
                {
                    string nameI = "RawData" + i.ToString();
                    var beamStructure = new YdfSampleStructure(nameI, "Profile",
                        (ushort)(SIN_PING_DATA_0 + i), flds);
                    childStructures.Add(beamStructure);
                }
            }

            var s = new YdfSampleStructure("Pings", "Samples",
                SIN_PING_HEADER, fieldsMaster,
                null, childStructures.ToArray());
            return s;
        }
    }
}
