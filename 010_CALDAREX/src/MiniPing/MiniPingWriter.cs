using System;
using System.Linq;
using CALDAREX.Ydf;
using CALDAREX.Ydff;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;
using CALDAREX.Yss;

namespace CALDAREX.MiniPing
{
    /// <summary>
    /// An object that handles storing of mini ping data to YDFF files.
    /// </summary>
    /// <remarks>
    /// Call StartFile/CloseFile with status and it will open/close the file on demand. Call WritePing on each received ping.
    /// ALl pings will then be stored.
    /// </remarks>
    public class MiniPingWriter
    {
        /// <summary>
        /// One writer is reused for each file started.
        /// </summary>
        YdffDataWriter writer = new YdffDataWriter();

        #region Lifecycle
        public MiniPingWriter()
        {
        }
        #endregion

        #region Status
        YdfTable sampleTable;
        /// <summary>
        /// Incremented before each write, so the first ping is number 1. CloseFile resets it to 0.
        /// </summary>
        uint sampleNumber;

        /// <summary>
        /// Starts a new file with information from the ping info, ping config and sysinfo.
        /// </summary>
        /// <param name="path">The path of the file to create.</param>
        /// <param name="sensorInfo">The sensor information for the active ping server.</param>
        /// <param name="sysInfo">The system information for the active ping server.</param>
        /// <param name="info">The current ping information.</param>
        public void StartFile(String path, YssSensorInfo sensorInfo, 
            MiniPingSysInfo sysInfo, MiniPingInfo3 info)
        {
            // Create the sensor/instrument configuration list
            PeldetroStructureList sensorConfiguration = new PeldetroStructureList();
            PeldetroTypeSet types = new PeldetroTypeSet();
            // Every structure type in the configuration list is registered in the type set so the
            // session can describe it. The sensor entries come first, then cfg, info and sysInfo.
            foreach (PeldetroValue value in sensorInfo.SensorConfiguration)
            {
                sensorConfiguration.Add(value);
                types.Add((PeldetroStructureType)value.Type);
            }
            types.Add(MiniPingPeldetroStructures.defMiniPingCfg);
            types.Add(MiniPingPeldetroStructures.defMiniPingInfo);
            types.Add(MiniPingPeldetroStructures.defMiniPingSysInfo);

            sensorConfiguration.Add(MiniPingPeldetroStructures.ToPeldetroStructure(info.cfg));
            sensorConfiguration.Add(MiniPingPeldetroStructures.ToPeldetroStructure(info));
            sensorConfiguration.Add(MiniPingPeldetroStructures.ToPeldetroStructure(sysInfo));

            // Create the table structure
            YdfSampleStructure ydfSampleDef = MiniPingYdfStructures.MakeSampleStructure(info);

            // Create the session
            var session = new DataSession(
                    InstrumentInfo.FromYcp(sensorInfo.systemInfo, DateTime.Now),
                    types, sensorConfiguration,
                    new YdfSampleStructure[] { ydfSampleDef },
                    "");

            // Create the output file
            writer.StartFile(path, session, YdffFormatVersion.Default);
            // The session has only the one "Pings" table.
            sampleTable = session.Tables[0];
        }

        /// <summary>
        /// Writes the beam data to the currently open file.
        /// </summary>
        /// <param name="pingData">The received ping</param>
        public void WritePing(MiniPingData pingData)
        {
            sampleNumber++;

            YdfSample sample = sampleTable.NewSample();
            sample.WriteField("SampleNumber", "", 0, sampleNumber);
            sample.WriteField("SampleTime", "", 0, DateTime.Now);

            for (int i=0; i<pingData.BeamData.Length; i++)
            {
                var bd = pingData.BeamData[i];
                if (bd.Amplitude != null)
                {
                    // Bursts are looked up by the same ids MakeSampleStructure gives:
                    // SIN_PING_DATA_0 plus the beam index.
                    var burstData = sample.Bursts.GetBySinOrNull<YdfBurstData>(
                            (ushort)(MiniPingYdfStructures.SIN_PING_DATA_0 + i));
                    int n = bd.Amplitude.Length;
                    burstData.AddSamples(n);

                    for (int j=0; j<n; j++)
                    {
                        var burstSample = burstData.Samples[j];
                        burstSample.WriteField("Amp", "", 0, bd.Amplitude[j]);
                        // Sine and cosine are either both present or both absent, so checking Sine
                        // alone covers both.
                        if (bd.Sine != null)
                        {
                            burstSample.WriteField("Sine", "", 0, bd.Sine[j]);
                            burstSample.WriteField("Cosine", "", 0, bd.Cosine[j]);
                        }
                    }
                }
            }

            writer.WriteSample(sample);
        }

        /// <summary>
        /// Closes the currently open file.
        /// </summary>
        public void CloseFile()
        {
            writer.Close();
            sampleNumber = 0;
            sampleTable = null;
        }

        /// <summary>
        /// Returns true if we currently have an open file.
        /// </summary>
        public bool IsOpen
        {
            get { return writer.IsOpen; }
        }

        /// <summary>
        /// Number of recorded samples for the current file (0 if no file opened).
        /// </summary>
        public int PingCount
        {
            get { return (int) this.sampleNumber; }
        }
        #endregion
    }
}
