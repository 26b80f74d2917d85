/*
 * Reads an old RiverSurveyor stationary ydff file into session info, a stationary setup and a list
 * pairing each station with its samples. The header is read first to build AdcpSessionInfo and to
 * reject other instrument formats, then the first table's data is parsed into stationary records.
 * Station-measurement records are split from ordinary samples, samples are matched to stations by
 * station id, the first and last stations are relabelled as banks, and the setup is built from the
 * last ordinary sample.
 */
using TalteVan.Framework.Data.OldRiverSurveyorData.Stationary;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALDAREX.SessionModel;

namespace TalteVan.Framework.HardwareDriver.Data
{
    public static class OldRiverSurveyorStationaryDataReader
    {
        /// <summary>
        /// Loads the ydff (C4) file specified by <paramref name="path"/>.
        /// </summary>
        public static void LoadOldRiverSurveyorStationaryYdff(string path, out AdcpSessionInfo adcpSessionInfo, out StationarySetup stationarySetup,
            out List<KeyValuePair<Station, IList<RiverSample>>> stationsAndSamples)
        {
            using (var fs = PortableIO.FileOpenRead(path))
            {
                using (var wrapper = new C4StreamWrapper(fs))
                {
                    // The reader is closed in the finally block whether reading succeeds or
                    // throws.
                    var dataReader = new YdffDataReader(null, wrapper, null);

                    try
                    {
                        var dataSession = dataReader.ReadHeader();

                        var adcpSessionInformationPropertyBag = C4Helper.ParseAdcpRawSessionInfo(dataSession);

                        adcpSessionInfo = new AdcpSessionInfo(adcpSessionInformationPropertyBag, true);

                        // Only the header's session info is needed for this check, so other
                        // formats are rejected before the data is read.
                        if (adcpSessionInfo.RawDataFormat != Connection.AdcpSessionRawDataFormat.RiverSurveyor)
                        {
                            throw new IOException("Not a RiverSurveyor Stationary file");
                        }

                        dataReader.ReadData();

                        var startTime = dataSession.InstrumentInfo.StartTime;

                        var data = dataSession.Tables[0];
                        var riverSurveyorData = new RiverStationarySampleParser(startTime);

                        riverSurveyorData.ParseTabledProcessedItem(data);

                        var riverSurveyorStations = riverSurveyorData.GetSamples();
                        var stations = new List<RiverStationarySample>();
                        var samples = new List<RiverStationarySample>();

                        // A station record with step 1 clears the station list, so only the
                        // stations from the last sequence that starts at step 1 are kept, while
                        // ordinary samples accumulate across the whole file; e.g. station steps 1,
                        // 2, 1, 2 leave just the last two stations.
                        for (int i = 0; i < riverSurveyorStations.Count; i++)
                        {
                            if (riverSurveyorStations[i].stationSetup.isStationMeasurement > 0 && riverSurveyorStations[i].step == 1)
                            {
                                stations.Clear();
                                stations.Add(riverSurveyorStations[i]);
                            }
                            else if (riverSurveyorStations[i].stationSetup.isStationMeasurement > 0)
                            {
                                stations.Add(riverSurveyorStations[i]);
                            }
                            else
                            {
                                samples.Add(riverSurveyorStations[i]);
                            }
                        }

                        stationsAndSamples = new List<KeyValuePair<Station, IList<RiverSample>>>();

                        foreach (var riverStationSample in stations)
                        {
                            var station = StationParsingFromRiverStationarySample.GenerateStation(riverStationSample);

                            // Samples whose station id matches no kept station are dropped.
                            var stationSamples = samples
                                .Where(s => s.stationSetup.stationId == riverStationSample.stationSetup.stationId).Select(RiverSampleFromRiverStationarySample.GenerateRiverSample)
                                .ToArray();

                            stationsAndSamples.Add(new KeyValuePair<Station, IList<RiverSample>>(station, stationSamples));
                        }

                        // The last ordinary sample supplies the user setup; Last throws if the
                        // file holds no such record.
                        var last = riverSurveyorStations.Last(rs => rs.stationSetup.isStationMeasurement == 0);

                        // With fewer than two stations, no bank labels are assigned.
                        if (stationsAndSamples.Count >= 2)
                        {
                            // A startEdge of 0 makes the first station LeftBank and the last the
                            // bank returned by GetOtherBank; any other value starts from
                            // RightBank.
                            var bank = last.userSetup.startEdge == 0 ? StationType.LeftBank : StationType.RightBank;

                            {
                                var oldFirst = stationsAndSamples.First();
                                var newFirst = new KeyValuePair<Station, IList<RiverSample>>(
                                    oldFirst.Key.CloneWithChanges(stationType: bank),
                                    stationsAndSamples.First().Value);
                                // A KeyValuePair cannot be modified in place, so the entry is
                                // removed and a replacement holding the relabelled station is
                                // inserted at the same position.
                                stationsAndSamples.RemoveAt(0);
                                stationsAndSamples.Insert(0, newFirst);
                            }

                            {
                                var oldLast = stationsAndSamples.Last();
                                var newLast = new KeyValuePair<Station, IList<RiverSample>>(
                                    oldLast.Key.CloneWithChanges(stationType: bank.GetOtherBank()),
                                    stationsAndSamples.Last().Value);
                                stationsAndSamples.RemoveAt(stationsAndSamples.Count - 1);
                                stationsAndSamples.Add(newLast);
                            }
                        }

                        // The setup receives the stations in their final order, including the bank
                        // labels applied above.
                        stationarySetup = StationParsingFromRiverStationarySample.GenerateStationarySetup(last, adcpSessionInfo, stationsAndSamples.Select(sws => sws.Key));
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }
    }
}
