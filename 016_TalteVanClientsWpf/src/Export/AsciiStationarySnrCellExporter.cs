/*
 * Writes one comma-separated SNR text file for a stationary measurement at exactly the given path,
 * with one row per non-null station. ExportFile first scans all stations for the largest valid
 * cell count, builds the header from it with AddHeaderString, then writes each station's seven
 * fixed fields followed by four amplitude fields per cell. Left bank, right bank and island-edge
 * stations get placeholder frequency and profile type, zeroed depth fields and a full row of
 * missing-value symbols from AppendNaNCells. Station numbers come from the display-helper sample
 * list at the same index as the station list, so both lists must be in the same order.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Localization;
using TalteVan.Units;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// This will create an ascii file of the .snr extension that
    /// will contain necessary cell information for this file
    /// </summary>
    public class AsciiStationarySnrCellExporter
    {
        #region Member Variables

        /// <summary>
        /// Session providing the stations, the display-helper samples and the instrument info; when
        /// it is null, ExportFile writes nothing.
        /// </summary>
        private readonly StationaryDataSessionModel _dataSession;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="dataSession">This will contain the Stationary Session data</param>
        public AsciiStationarySnrCellExporter(StationaryDataSessionModel dataSession)
        {
            _dataSession = dataSession;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This will export the necessary .snr file
        /// </summary>
        /// <param name="path">location where the file needs to go</param>
        public void ExportFile(string path)
        {
            // With no session or no stations, the method returns without creating the file.
            if (_dataSession == null)
            {
                return;
            }
            int numStations = _dataSession.Stations.Count;
            if (numStations <= 0)
            {
                return;
            }
            // All rows share one width, taken from the largest station ValidCellCount and at least
            // one cell, so the header ends its line. It must be known before the header is written.
            int maxCell = 1;
            for (int i = 0; i < numStations; i++)
            {
                // Grabbing the maximum cell value for all stations to properly create the header
                if (_dataSession.Stations[i] != null)
                {
                    StationModel singleStation = _dataSession.Stations[i];
                    // The width comes from each station's result PResult, while the rows below
                    // read the cell count of the first averaging sample. Cells past that sample's
                    // count are padded, and cells past maxCell are not written.
                    if (singleStation.CalculationsResultsData.StationRiverMoving.PResult.Extrapolation.ValidCellCount >
                        maxCell)
                    {
                        maxCell = singleStation.CalculationsResultsData.StationRiverMoving.PResult.Extrapolation.
                            ValidCellCount;
                    }
                }
            }

            var writeToFile = new StringBuilder();
            writeToFile.Append(AddHeaderString(maxCell));
            for (int i = 0; i < numStations; i++)
            {
                if (_dataSession.Stations[i] != null)
                {
                    StationModel singleStation = _dataSession.Stations[i];
                    var pulseLength = _dataSession.DisplayHelperAdcpMeasurement.Samples[i].RiverData?.RawDataSample.Bt.Range;

                    // Station number is read from the display-helper sample at index i, so that
                    // list needs at least as many entries as Stations.
                    int stationNumber = _dataSession.DisplayHelperAdcpMeasurement.Samples[i].StationaryStation.Station.StationNumber;
                    var sampleTime = singleStation.CalculationsResultsData.StationRiverMoving.SampleTime;
                    StationType stationType = singleStation.CalculationsHelperData.Station.StationType;
                    // Frequency is chosen by BeamSetId: 0 selects the first constant and any other
                    // id selects the second. The chosen value is converted to the display unit,
                    // and the unit's abbreviation is appended.
                    string frequency = Measurements.Frequency.ConvertToDisplayUnit(
                                (singleStation.CalculationsResultsData.StationRiverSample.Adp.BeamSetId == 0 ? 3000000 :
                                 1000000))
                                + Measurements.Frequency.DisplayUnit.Abbreviation;
                    string profileType = singleStation.CalculationsResultsData.StationRiverSample.Adp.ProfileType.
                                                       ToString();

                    bool missing = false;
                    // Bank and island edge rows carry no measured cells. They get
                    // localized invalid markers for frequency and profile type, then zeros and
                    // padding.
                    if (stationType == StationType.LeftBank ||
                        stationType == StationType.RightBank ||
                        stationType == StationType.IslandEdge)
                    {
                        missing = true;
                        frequency = Lang.Exports_InvalidFrequencyValue;
                        profileType = Lang.Exports_InvalidProfileTypeValue;

                        // Lots of times these are super char'ized because they need a sample time
                        // We know those values should match another station, so just spam the first one that works
                        if (i < numStations - 1)
                        {
                            // Example: a left bank at index 0 of five stations takes the time of
                            // station 1. A right bank at the last index takes the time of the
                            // station before it. A lone station keeps its own time.
                            sampleTime = _dataSession.Stations[i + 1].CalculationsResultsData.StationRiverMoving.SampleTime;
                        }
                        else if (i > 0)
                        {
                            sampleTime = _dataSession.Stations[i - 1].CalculationsResultsData.StationRiverMoving.SampleTime;
                        }
                    }

                    // Check for the proper sample time
                    if (Measurements.Time.DisplayUnit == MeasurementTypeImplementations.TimeMeasurementType.Utc)
                    {
                        sampleTime = sampleTime.ToUniversalTime();
                    }
                    // This check runs after the UTC step, so for data-collection display, or for
                    // the M9 and S5 subtypes read from the session rather than the station, the
                    // time ends up local even under UTC display.
                    if (Measurements.Time.DisplayUnit ==
                        MeasurementTypeImplementations.TimeMeasurementType.DataCollectionTime
                        || _dataSession.AdcpSessionInfo.SystemInfo.InstrumentSubType == "M9" ||
                        _dataSession.AdcpSessionInfo.SystemInfo.InstrumentSubType == "S5")
                    {
                        sampleTime = sampleTime.ToLocalTime();
                    }

                    // The first column holds the station number.
                    writeToFile.Append(stationNumber + ",");
                    // Time and numeric fields are turned into text by their default ToString, so
                    // their form follows the current culture.
                    writeToFile.Append(sampleTime + ",");
                    writeToFile.Append(frequency + ",");
                    writeToFile.Append(profileType + ",");
                    if (missing)
                    {
                        // Edge rows get zeros for depth, cell size and cell start, then four
                        // missing-value symbols per cell.
                        writeToFile.Append("0,0,0,");
                        writeToFile.Append(AppendNaNCells(maxCell));
                    }
                    else
                    {
                        var temp = new StringBuilder();
                        // Cell size, cell start and amplitudes come only from the first entry of
                        // SamplesUsedForProfileAveraging, so that collection must not be empty.
                        // Depth comes from the station results instead.
                        var discharge = _dataSession.Stations[i].CalculationsHelperData.SamplesUsedForProfileAveraging.ToArray()[0].Value;

                        writeToFile.Append(
                            Measurements.Depth.ConvertToDisplayUnitAndFormat(
                                singleStation.CalculationsResultsData.StationMeasurementResults.StationDepth) + ",");
                        writeToFile.Append(Measurements.Depth.ConvertToDisplayUnitAndFormat(discharge.PResult.CellSizeInM) + ",");
                        writeToFile.Append(Measurements.Depth.ConvertToDisplayUnitAndFormat(discharge.PResult.CellStartInM) + ",");

                        // Every cell but the last ends with a comma, and cells at or past the
                        // averaging sample's ValidCellCount get four missing-value symbols.
                        // Example: with maxCell 3 and ValidCellCount 2, cells 0 and 1 are written
                        // here as amplitudes, and the last cell is written below as padding.
                        for (int j = 0; j < maxCell - 1; j++)
                        {
                            if (j > discharge.PResult.Extrapolation.ValidCellCount - 1)
                            {
                                temp.Append(Lang.Exports_NanCellSymbol + ",");
                                temp.Append(Lang.Exports_NanCellSymbol + ",");
                                temp.Append(Lang.Exports_NanCellSymbol + ",");
                                temp.Append(Lang.Exports_NanCellSymbol + ",");
                            }
                            else
                            {
                                // Amplitude is indexed by beam first, then by cell.
                                temp.Append(Measurements.Snr.ConvertToDisplayUnit(discharge.PResult.Amplitude[0][j]) + ",");
                                temp.Append(Measurements.Snr.ConvertToDisplayUnit(discharge.PResult.Amplitude[1][j]) + ",");
                                temp.Append(Measurements.Snr.ConvertToDisplayUnit(discharge.PResult.Amplitude[2][j]) + ",");
                                temp.Append(Measurements.Snr.ConvertToDisplayUnit(discharge.PResult.Amplitude[3][j]) + ",");
                            }
                        }

                        // The last cell is written separately so that its fourth field ends the
                        // line. It holds values only when the averaging sample has at least
                        // maxCell valid cells.
                        if (discharge.PResult.Extrapolation.ValidCellCount >= maxCell)
                        {
                            temp.Append(
                                Measurements.Snr.ConvertToDisplayUnitAndFormat(
                                    discharge.PResult.Amplitude[0][maxCell - 1]) + ",");
                            temp.Append(
                                Measurements.Snr.ConvertToDisplayUnitAndFormat(
                                    discharge.PResult.Amplitude[1][maxCell - 1]) + ",");
                            temp.Append(
                                Measurements.Snr.ConvertToDisplayUnitAndFormat(
                                    discharge.PResult.Amplitude[2][maxCell - 1]) + ",");
                            temp.Append(
                                Measurements.Snr.ConvertToDisplayUnitAndFormat(
                                    discharge.PResult.Amplitude[3][maxCell - 1]) + "\n");
                        }
                        else
                        {
                            temp.Append(Lang.Exports_NanCellSymbol + ",");
                            temp.Append(Lang.Exports_NanCellSymbol + ",");
                            temp.Append(Lang.Exports_NanCellSymbol + ",");
                            temp.Append(Lang.Exports_NanCellSymbol + "\n");
                        }
                        writeToFile.Append(temp.ToString());
                    }
                }
            }
            // Write to file with all the updated information
            File.WriteAllText(path, writeToFile.ToString());

        }

        /// <summary>
        /// This will take the total number of cells and fill in the blank cells 
        /// up to the total number of cells with N/A's
        /// </summary>
        /// <param name="numberOfCells">total number of cells</param>
        /// <returns>string with the NaN and the proper spacing</returns>
        private string AppendNaNCells(int numberOfCells)
        {
            // Produces numberOfCells * 4 missing-value fields, four per cell, and the last one
            // ends the line. Example: 3 cells give 2 * 4 + 3 + 1 = 12 fields. A value of 0 or 1
            // still gives four fields.
            var temp = new StringBuilder();
            for (int i = 0; i < numberOfCells - 1; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    temp.Append(Lang.Exports_NanCellSymbol + ",");
                }
            }
            for (int i = 0; i < 3; i++)
            {
                temp.Append(Lang.Exports_NanCellSymbol + ",");
            }
            temp.Append(Lang.Exports_NanCellSymbol + "\n");

            return temp.ToString();
        }

        /// <summary>
        /// This creates the header string 
        /// </summary>
        /// <param name="numberOfCells">total number of cells</param>
        /// <returns>string with the first row of text</returns>
        private string AddHeaderString(int numberOfCells)
        {
            // Builds seven fixed column names, then four SNR names per cell numbered from 1, each
            // with the current SNR display unit. Only the last cell's fourth name ends the line.
            var temp = new StringBuilder();
            temp.Append(Lang.Exports_Header_StationNumber + ",");
            temp.Append(Lang.Exports_Header_DateTime + ",");
            temp.Append(Lang.Exports_Header_Frequency + " (" + Measurements.Frequency.DisplayUnit.Abbreviation + "),");
            temp.Append(Lang.Exports_Header_ProfileType + ",");
            temp.Append(Lang.Exports_Header_Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");
            temp.Append(Lang.Exports_Header_CellSize + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");
            temp.Append(Lang.Exports_Header_CellStart + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");

            for (int i = 1; i <= numberOfCells; i++)
            {
                string cell = Lang.Exports_CellPrefix + i + " ";
                temp.Append(cell + Lang.Exports_SnrPrefix + "1 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_SnrPrefix + "2 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_SnrPrefix + "3 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");
                if (i < numberOfCells)
                {
                    temp.Append(cell + Lang.Exports_SnrPrefix + "4 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");
                }
                else
                {
                    temp.Append(cell + Lang.Exports_SnrPrefix + "4 (" + Measurements.Snr.DisplayUnit.Abbreviation + ")\n");
                }
            }

            return temp.ToString();
        }

        #endregion
    }
}
