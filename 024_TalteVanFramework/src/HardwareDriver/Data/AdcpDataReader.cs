/*
 * Loads ADCP session data from either a JsonLog stream or a YDFF stream into AdcpData. The path
 * overloads open the file, hand the stream to a stream overload and close the file afterwards. The
 * JsonLog path expects a session configuration record first, then collects every RiverSample
 * record. The YDFF path reads the header, builds AdcpSessionInfo from it, and only then reads the
 * data. It picks a parser by raw data format: old RiverSurveyor samples are converted and also
 * yield a transect setup and per-sample configurations, while Rs2 samples are parsed in order,
 * each given the previous result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALDAREX.Systems.Rs2;
using AdpSampleParser = TalteVan.Framework.Calculations.AdpSampleParser;
using CALDAREX.Ydf;
using CALDAREX.SessionModel;
using CALDAREX.Systems;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data.OldRiverSurveyorData.MovingBoat;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.Tools;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Persistence.JsonLog;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.HardwareDriver.Data
{
    public static class AdcpDataReader
    {
        public static AdcpData LoadFromJsonLog(string path, bool includeSamples)
        {
            using (var file = PortableIO.FileOpenRead(path))
            {
                return LoadFromJsonLog(file, includeSamples);
            }
        }

        /// <summary>
        /// An exception that PlatformUtilities.IsCommonException accepts is wrapped in an
        /// IOException, so callers see one exception type for a bad or truncated log; other
        /// exceptions pass through unchanged.
        /// </summary>
        public static AdcpData LoadFromJsonLog(Stream stream, bool includeSamples)
        {
            try
            {
                using (var jsonLogReader = new JsonLogReader(stream))
                {
                    var logRecord = jsonLogReader.Read();
                    // The first record must be the session configuration; any other first record,
                    // including a sample, is rejected.
                    if (logRecord.RecordType != "InstrumentRawSessionConfiguration")
                    {
                        throw new IOException("Session Configuration record not found");
                    }

                    var adcpSessionInfo = new AdcpSessionInfo(PropertyBag.CreateWithData(logRecord.Json));
                    // For a header-only load the returned AdcpData has a null Samples collection,
                    // so callers must check it before use.
                    if (!includeSamples)
                    {
                        return new AdcpData(adcpSessionInfo, null);
                    }

                    var allSamples = new List<RiverSample>();
                    while (!jsonLogReader.EndOfStream)
                    {
                        var record = jsonLogReader.Read();
                        // Records of any other type are skipped silently, so unknown record types
                        // in the log do not stop loading.
                        switch (record.RecordType)
                        {
                            case "RiverSample":
                                allSamples.Add(new RiverSample(PropertyBag.CreateWithData(record.Json)));
                                break;
                        }
                    }

                    return new AdcpData(adcpSessionInfo, new ObservableAppendOnlyThreadSafeCollection<RiverSample>(allSamples));
                }
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            {
                throw new IOException("Reading ADCP data from JsonLog file failed.", ex);
            }
        }

        /// <summary>
        /// Tells whether the file came from the old RiverSurveyor through the out values. Only the
        /// RiverSurveyor branch of the private loader sets them, so an Rs2 file reaches the
        /// IOException below after its samples have already been parsed.
        /// </summary>
        public static AdcpData LoadOldRiverSurveyorYdff(string path, out TransectSetup oldRiverSurveyorTransectSetup, out List<MovingBoatSampleConfiguration> oldRiverSurveyorSampleConfigurations)
        {
            using (var file = PortableIO.FileOpenRead(path))
            {
                var adcpData = LoadFromYdff(file, true, out oldRiverSurveyorTransectSetup, out oldRiverSurveyorSampleConfigurations, ProfileType.Invalid);
                if (oldRiverSurveyorTransectSetup == null || oldRiverSurveyorSampleConfigurations == null)
                {
                    throw new IOException("YDFF file not from old RiverSurveyor");
                }

                return adcpData;
            }
        }

        public static AdcpData LoadFromYdff(string path, bool includeSamples)
        {
            using (var file = PortableIO.FileOpenRead(path))
            {
                return LoadFromYdff(file, includeSamples, ProfileType.Invalid);
            }
        }

        /// <summary>
        /// The profile type lock is used only when parsing Rs2 samples, and the old RiverSurveyor
        /// outputs are discarded here.
        /// </summary>
        public static AdcpData LoadFromYdff(Stream stream, bool includeSamples, ProfileType stationaryProfileTypeLock = ProfileType.Invalid)
        {
            TransectSetup oldRiverSurveyorTransectSetup;
            List<MovingBoatSampleConfiguration> oldRiverSurveyorSampleConfigurations;
            return LoadFromYdff(stream, includeSamples, out oldRiverSurveyorTransectSetup, out oldRiverSurveyorSampleConfigurations, stationaryProfileTypeLock);
        }


        /// <summary>
        /// Both out values start as null and are assigned only in the RiverSurveyor branch.
        /// </summary>
        private static AdcpData LoadFromYdff(Stream stream, bool includeSamples, out TransectSetup oldRiverSurveyorTransectSetup, out List<MovingBoatSampleConfiguration> oldRiverSurveyorSampleConfigurations, ProfileType stationaryProfileTypeLock)
        {
            oldRiverSurveyorTransectSetup = null;
            oldRiverSurveyorSampleConfigurations = null;

            using (var c4StreamWrapper = new C4StreamWrapper(stream))
            {
                // The reader is closed in the finally block on every exit, including the early
                // header-only return and any thrown error.
                var reader = new YdffDataReader(null, c4StreamWrapper, null);
                try
                {
                    var session = reader.ReadHeader();
                    var properties = C4Helper.ParseAdcpRawSessionInfo(session);
                    var adcpSessionInfo = new AdcpSessionInfo(properties, true);

                    // A session without river system info is accepted only in the old
                    // RiverSurveyor format, because that branch rebuilds the missing info from the
                    // sample data.
                    if (adcpSessionInfo.RiverSystem == null && adcpSessionInfo.RawDataFormat != AdcpSessionRawDataFormat.RiverSurveyor)
                    {
                        throw new IOException("Missing or invalid configuration structure: SensorConfiguration.Info.beamSetInfo");
                    }

                    // Header-only loading returns early only when RiverSystem is known. A
                    // RiverSurveyor file lacking it is read in full even when includeSamples is
                    // false, because the system info has to come from the samples.
                    if (!includeSamples && adcpSessionInfo.RiverSystem != null)
                    {
                        return new AdcpData(adcpSessionInfo, null);
                    }

                    // Data must be read after the header and before the session tables or the
                    // sample table are accessed below.
                    reader.ReadData();

                    List<RiverSample> samples;
                    switch (adcpSessionInfo.RawDataFormat)
                    {
                        case AdcpSessionRawDataFormat.RiverSurveyor:
                            var adpStart = session.InstrumentInfo.StartTime;
                            // Only the first table of the session is parsed for samples.
                            var adpTable = session.Tables[0];

                            var rivSampleParser = new RivSampleParser(adpStart);
                            rivSampleParser.ParseTabledProcessedItem(adpTable);
                            var rivSamples = rivSampleParser.GetSamples();

                            samples = rivSamples.Select(rivSample => RiverSampleFromRivSample.GenerateRiverSample(rivSample)).ToList();

                            oldRiverSurveyorTransectSetup = TransectSetupFromRivSample.GenerateTransectSetup(rivSamples.Last(), adcpSessionInfo);
                            // Each configuration takes the sample number of the converted sample
                            // at the same index, so both lists keep the same count and order.
                            oldRiverSurveyorSampleConfigurations = rivSamples.Select((rawSample, ix) => new MovingBoatSampleConfiguration(samples[ix].SampleNumber, MovingBoatSampleTypeFromRivSample.GenerateMovingBoatSampleType(rawSample), true, new int[0])).ToList();

                            // RS does not include RiverSystem info in the YDFF file, so we need to account for this info.
                            if (adcpSessionInfo.RiverSystem == null)
                            {
                                // Make sure we have at least one sample
                                if (!rivSamples.Any())
                                {
                                    throw new IOException("No data");
                                }

                                // Stored frequency values are multiplied by 1000 before being
                                // saved as Frequency values; for example, 600 becomes 600000.
                                var beamSetFrequenciesFromRivrFile = rivSamples.Last().system.frequency.Select(v => ((double)v) * 1000).ToArray();
                                // Matrix entries are divided by 262144, so a raw 131072 becomes
                                // 0.5, and exactly 48 entries are required.
                                var instrumentMatrixFromRivrFile = rivSamples.Last().system.instrumentMatrix.Select(v => v / 262144.0).ToArray();
                                if (instrumentMatrixFromRivrFile.Length != 48)
                                {
                                    throw new IOException("Invalid InstrumentMatrix");
                                }

                                // Missing SensorConfiguration and Info bags are created and
                                // attached, so the two arrays land in the same properties the
                                // session info was built from.
                                var sensorConfig = properties.GetPropertyBag("SensorConfiguration");
                                if (sensorConfig == null)
                                {
                                    sensorConfig = new PropertyBag();
                                    properties.SetPropertyBag("SensorConfiguration", sensorConfig);
                                }

                                var sensorConfigInfo = sensorConfig.GetPropertyBag("Info");
                                if (sensorConfigInfo == null)
                                {
                                    sensorConfigInfo = new PropertyBag();
                                    sensorConfig.SetPropertyBag("Info", sensorConfigInfo);
                                }

                                sensorConfigInfo.SetDoubleArray("InstrumentMatrixFromRivrFile", instrumentMatrixFromRivrFile);
                                sensorConfigInfo.SetValueWithUnitsArray("BeamSetFrequenciesFromRivrFile", MeasurementTypes.Frequency, beamSetFrequenciesFromRivrFile);
                                // The session info is rebuilt from the updated properties so it
                                // includes the values taken from the samples; this call omits the
                                // second argument used when the header was first parsed.
                                adcpSessionInfo = new AdcpSessionInfo(properties);
                            }
                            break;

                        case AdcpSessionRawDataFormat.Rs2:
                            var dataSession = new Rs2AdpDataSession(session);
                            var sampleProcessor = new AdpSampleParser(adcpSessionInfo);
                            // Each Rs2 sample is parsed with the previously parsed sample, or null
                            // for the first one, so samples must be processed in table order.
                            samples = new List<RiverSample>(dataSession.SampleTable.SampleCount);
                            for (var i = 0; i < dataSession.SampleTable.SampleCount; i++)
                            {
                                samples.Add(sampleProcessor.ProcessAdpSample(dataSession.SampleTable[i], i == 0 ? null : samples[i - 1], stationaryProfileTypeLock));
                            }
                            break;

                        // Any other raw data format throws NotImplementedException, which is not
                        // wrapped in an IOException.
                        default:
                            throw new NotImplementedException();
                    }

                    return new AdcpData(adcpSessionInfo, new ObservableAppendOnlyThreadSafeCollection<RiverSample>(samples));
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }
}
