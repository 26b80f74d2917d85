using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Framework.Calculations.AdpProfileResolution.Adp;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using TalteVan.Units;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// Writes one comma-separated file per transect. Each non-null sample gets seven leading
    /// columns, then four SNR columns (beams 1 to 4) for every cell up to the count used for the
    /// header.
    /// </summary>
    public class AsciiMovingBoatSnrCellExporter
    {
        readonly MovingBoatDataSessionModel _dataSession;

        public AsciiMovingBoatSnrCellExporter(MovingBoatDataSessionModel dataSession)
        {
            _dataSession = dataSession;
        }

        public void ExportFile(string path)
        {
            if (_dataSession == null) return;

            int numberOfTransects = _dataSession.AdcpMeasurements.Count;

            if (numberOfTransects <= 0) return;

            // Declared outside the transect loop, so it never resets: each file is sized for the
            // largest cell count in its own and all earlier transects. Example: 20 cells in
            // transect 1 and 15 in transect 2 give 20 cell groups in both files.
            int maxCellCount = 0;

            for (int kk = 0; kk < numberOfTransects; kk++)
            {
                string extension = Path.GetExtension(path);
                string directoryName = Path.GetDirectoryName(path);
                // Both extensions are stripped: "out\survey.snr.csv" yields base "survey" and
                // extension ".csv".
                string fileName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(path));
                string transectPath;

                transectPath = string.Format("{0}\\{1}_T{2}{3}", directoryName, fileName, kk + 1, extension);

                // Padded to two digits only: index 0 gives "_T01", 9 gives "_T10", 99 gives
                // "_T100".
                if (kk + 1 < 10)
                {
                    transectPath = string.Format("{0}\\{1}_T0{2}{3}", directoryName, fileName, kk + 1, extension);
                }

                //Verify that the samples we are going through are not null
                if (_dataSession.AdcpMeasurements[kk] == null)
                {
                    // A null transect gets no file and does not feed the cell count, but later
                    // files are still numbered by index.
                    continue;
                }

                int numberOfSamples = _dataSession.AdcpMeasurements[kk].DisplayData.Measurement.Samples.Count;

                MovingBoatSampleModel[] samples = new MovingBoatSampleModel[numberOfSamples];
                _dataSession.AdcpMeasurements[kk].DisplayData.Measurement.Samples.CopyTo(samples, 0);

                //Find out the maximum number of cells from all of the samples combined
                for (int ss = 0; ss < numberOfSamples; ss++)
                {
                    // Null samples are ignored here and skipped again when rows are written.
                    if (samples[ss] != null && samples[ss].RiverData.RiverMoving.NumberOfCells > maxCellCount)
                    {
                        maxCellCount = samples[ss].RiverData.RiverMoving.NumberOfCells;
                    }
                }

                StringBuilder sb = new StringBuilder();
                // The header needs the column count, so it must follow the scan above.
                sb.Append(AddHeaderString(Math.Max(maxCellCount, 1)));

                //Go thru the samples and add results
                for (int dd = 0; dd < numberOfSamples; dd++)
                {
                    //Verify that the sample isn't null
                    if (samples[dd] == null)
                    {
                        continue;
                    }
                    //Get the current sample
                    int station = samples[dd].SampleNumber;

                    //Retrieve the time, frequency, profile type
                    DateTime time = samples[dd].RiverData.RiverMoving.SampleTime;

                    //Retrieve the frequency and format it to MHz
                    string frequency = Measurements.Frequency.ConvertToDisplayUnit(3000000).ToString() + Measurements.Frequency.DisplayUnit.Abbreviation;

                    //Retrieve the profile type
                    string profileType = samples[dd].RiverData.RawDataSample.Adp.ProfileType.ToString();


                    //Append / write what we have so far to the file before accessing cell data
                    sb.Append(station.ToString() + ",");
                    sb.Append(time.ToString() + ",");
                    sb.Append(frequency + ",");
                    sb.Append(profileType + ",");

                    //The SNR data is retrieved from the RiverSample, accessed through the GetRiverSample() method
                    //Verify that the ProfileBeams aren't null
                    if (samples[dd].GetRiverSample().ProfileBeams == null)
                    {
                        // A sample without profile beams still gets a full-width row: zeros for
                        // depth, cell size and cell start, then placeholders for every cell.
                        sb.Append("0,0,0,");          //Append 0's for the depth, cell size, and cell start
                        sb.Append(AppendNaNCells(maxCellCount));   //Append all NaN cells
                        // Skips cellBuffer, since AppendNaNCells already ended the line.
                        continue;
                    }

                    // Collects the 4·maxCellCount SNR columns. The loop writes every cell but the
                    // last, each value followed by a comma. The last cell comes after it so its
                    // fourth value can end the line. With maxCellCount 3 the loop covers cells 0
                    // and 1, and cell 2 follows.
                    StringBuilder cellBuffer = new StringBuilder();

                    //Retrieve the profile beams from the riversample
                    ReadOnlyCollection<AdpProfileBeam> profileBeams = samples[dd].GetRiverSample().ProfileBeams;

                    //Load the depth value through Measurements class and format it to the proper unit (double format)
                    var depth = Measurements.Depth.ConvertToDisplayUnitAndFormat(samples[dd].RiverData.RiverMoving.PResult.WaterDepthInM);

                    //Load the cell size value through Measurements class and format it to the proper unit (double format)
                    var cellSize = Measurements.Depth.ConvertToDisplayUnitAndFormat(samples[dd].RiverData.RiverMoving.PResult.CellSizeInM);

                    //Load the cell start value through Measurements class and format it to the proper unit (double format)
                    var cellStart = Measurements.Depth.ConvertToDisplayUnitAndFormat(samples[dd].RiverData.RiverMoving.PResult.CellStartInM);

                    sb.Append(depth + ",");
                    sb.Append(cellSize + ",");
                    sb.Append(cellStart + ",");

                    //Append the SNR of each beam for every cell but the last one
                    for (int cc = 0; cc < maxCellCount - 1; cc++)
                    {
                        //Check whether the cell lies beyond the sample's cells or any beam has no cells
                        if (cc > samples[dd].RiverData.RiverMoving.NumberOfCells - 1 || samples[dd].RiverData.RiverMoving.NumberOfCells < 1 || profileBeams[0].CellCount < 1 || profileBeams[1].CellCount < 1 || profileBeams[2].CellCount < 1 || profileBeams[3].CellCount < 1)
                        {
                            //Append nan cell symbols for everything
                            cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");
                            cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");
                            cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");
                            cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");

                            //No longer need to go any further
                            continue;
                        }

                        //Convert the Snr value of each beam - it's only in Db in the sample
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnit(profileBeams[0].CellSnr[cc]).ToString() + ",");
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnit(profileBeams[1].CellSnr[cc]).ToString() + ",");
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnit(profileBeams[2].CellSnr[cc]).ToString() + ",");
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnit(profileBeams[3].CellSnr[cc]).ToString() + ",");
                    }

                    //Check whether every beam reaches the last cell
                    if (maxCellCount > 0 && profileBeams[0].CellCount >= maxCellCount && profileBeams[1].CellCount >= maxCellCount && profileBeams[2].CellCount >= maxCellCount && profileBeams[3].CellCount >= maxCellCount)
                    {
                        //Convert and format the snr value of the last cell - it's only in Db in the sample
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnitAndFormat(profileBeams[0].CellSnr[maxCellCount - 1]) + ",");
                        // Reached when every beam reaches maxCellCount. All four beams are
                        // then read at index maxCellCount - 1. This cell goes through
                        // ConvertToDisplayUnitAndFormat, while earlier cells use
                        // ConvertToDisplayUnit and ToString, so its text can be formatted
                        // differently.
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnitAndFormat(profileBeams[1].CellSnr[maxCellCount - 1]) + ",");
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnitAndFormat(profileBeams[2].CellSnr[maxCellCount - 1]) + ",");
                        cellBuffer.Append(Measurements.Snr.ConvertToDisplayUnitAndFormat(profileBeams[3].CellSnr[maxCellCount - 1]) + "\n");
                    }
                    else
                    {
                        // Some beam does not reach the last cell, so four placeholders close the row, the
                        // last with the line feed.
                        cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");
                        cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");
                        cellBuffer.Append(Lang.Exports_NanCellSymbol + ",");
                        cellBuffer.Append(Lang.Exports_NanCellSymbol + "\n");
                    }

                    sb.Append(cellBuffer.ToString());
                }

                // Overwrites any existing file. A transect without samples still gets a
                // header-only file.
                File.WriteAllText(transectPath, sb.ToString());
            }
        }

        /// <summary>
        /// This method builds a string of NaN cell symbols, four beams for each of
        /// the passed number of cells, ending the line.
        /// </summary>
        private string AppendNaNCells(int numberOfCells)
        {
            StringBuilder sb = new StringBuilder();

            for (int cc = 0; cc < numberOfCells - 1; cc++)
            {
                //Four beams corresponding to each ADP beam of the Moving Boat session
                for (int bb = 0; bb < 4; bb++)
                {
                    sb.Append(Lang.Exports_NanCellSymbol + ",");
                }
            }

            // The last cell's four placeholders are written here so the final one can end the
            // line. n = 3 gives 8 above plus these 4, 12 in all. An n of 0 or less still yields 4.
            for (int cc = 0; cc < 3; cc++)
            {
                sb.Append(Lang.Exports_NanCellSymbol + ",");
            }

            sb.Append(Lang.Exports_NanCellSymbol + "\n");

            return sb.ToString();
        }


        /// <summary>
        /// This function will add the header data for the file. Each cell gets
        /// one SNR header per beam, beams 1 to 4.
        /// Based on the number given to the function, create the proper number of cells
        /// </summary>
        private string AddHeaderString(int numberOfCells)
        {
            // Seven fixed titles, then four per cell, matching the row layout: 2 cells give 7 + 8
            // = 15 columns. Cells are numbered from 1 here, while the row code indexes them from
            // 0.
            StringBuilder sb = new StringBuilder();

            sb.Append(Lang.Exports_Header_StationNumber + ",");  //Append the station header
            sb.Append(Lang.Exports_Header_DateTime + ",");  //Append the date/time header
            sb.Append(Lang.Exports_Header_Frequency + " (" + Measurements.Frequency.DisplayUnit.Abbreviation + "),");  //Append the frequency header
            sb.Append(Lang.Exports_Header_ProfileType + ",");  //Append the profile type header
            sb.Append(Lang.Exports_Header_Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");  //Append the depth header
            sb.Append(Lang.Exports_Header_CellSize + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");  //Append the cell size header
            sb.Append(Lang.Exports_Header_CellStart + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");  //Append the cell start header

            for (int cc = 1; cc <= numberOfCells; cc++)
            {
                var cell = Lang.Exports_CellPrefix + cc.ToString() + " ";
                sb.Append(cell + Lang.Exports_SnrPrefix + "1 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");  //Append the beam 1 SNR header
                sb.Append(cell + Lang.Exports_SnrPrefix + "2 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");  //Append the beam 2 SNR header
                sb.Append(cell + Lang.Exports_SnrPrefix + "3 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");  //Append the beam 3 SNR header

                //The last cell ends the line
                if (cc < numberOfCells)
                {
                    sb.Append(cell + Lang.Exports_SnrPrefix + "4 (" + Measurements.Snr.DisplayUnit.Abbreviation + "),");
                }
                else
                {
                    sb.Append(cell + Lang.Exports_SnrPrefix + "4 (" + Measurements.Snr.DisplayUnit.Abbreviation + ")\n");
                }
            }

            return sb.ToString();
        }
    }
}
