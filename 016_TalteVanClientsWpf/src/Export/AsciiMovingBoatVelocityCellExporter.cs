/*
 * Writes one comma-separated velocity text file for each non-null moving-boat transect. Each file
 * is named from the given path plus a transect number of at least two digits and a
 * coordinate-system suffix. ExportFile reads each transect's samples twice: first to grow the
 * shared cell-column count, then to build rows, using AddHeaderString for the first line and
 * AppendNaNCells for samples without profile beams. Every row has seven fixed fields followed by
 * eight fields per cell (location, four velocity components, speed, direction, normal speed), so
 * the header and both row paths must keep the same widths. Values are converted to the current
 * display units through Measurements, and labels come from localized resources.
 */
using System;
using System.IO;
using System.Text;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.Units;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// This will create an ascii file of the .vel extension that
    /// will contain most of the cell information for the file
    /// </summary>
    public class AsciiMovingBoatVelocityCellExporter
    {
        #region Member Variables

        /// <summary>
        /// Session supplying the transects; when it is null, ExportFile writes nothing.
        /// </summary>
        private readonly MovingBoatDataSessionModel _dataSession;

        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="dataSession">This will contain the MovingBoat Session data</param>
        public AsciiMovingBoatVelocityCellExporter(MovingBoatDataSessionModel dataSession)
        {
            _dataSession = dataSession;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This will export the necessary .vel file
        /// </summary>
        /// <param name="path">location where the file needs to go</param>
        public void ExportFile(string path)
        {
            // A null session, or one with no transects, returns without creating any file.
            if (_dataSession == null)
            {
                return;
            }
            int coordinateFlag = 0;
            // create the file for each transect
            int numTransects = _dataSession.AdcpMeasurements.Count;
            if (numTransects <= 0)
            {
                return;
            }
            // maxCell is not reset between transects. Each file's column count is the largest cell
            // count seen in this transect and all earlier ones, and at least one, so the header and
            // every row end their line even when no sample has cells.
            int maxCell = 1;
            for (int i = 0; i < numTransects; i++)
            {
                string ext;
                string extra = System.IO.Path.GetExtension(System.IO.Path.GetFileNameWithoutExtension(path));
                string name = System.IO.Path.GetFileNameWithoutExtension(path);
                // A null transect gets no file, but later transects keep their i + 1 number, so
                // the T numbers in file names can skip values.
                if (_dataSession.AdcpMeasurements[i] != null)
                {
                    var coordinateSystem = _dataSession.AdcpMeasurements[i].DisplayData.Measurement.TransectSetup.SystemConfiguration.CoordinateSystem;
                    // Beam and XYZ are matched explicitly. Every other coordinate system is
                    // written with the ENU suffix and flag 2.
                    if (coordinateSystem == CoordinateSystem.Beam)
                    {
                        extra = ".BEAM.vel";
                        // The flag is read only by the beam speed calculation further down, where
                        // it selects the first index of ProfileVelocity.
                        coordinateFlag = 0;
                    }
                    else if (coordinateSystem == CoordinateSystem.Xyz)
                    {
                        extra = ".XYZ.vel";
                        coordinateFlag = 1;
                    }
                    else
                    {
                        extra = ".ENU.vel";
                        coordinateFlag = 2;
                    }

                    // Example: for path C:\data\run.vel and a first transect in ENU, this gives
                    // C:\data\run_T1.ENU.vel, and the next statement pads it to
                    // C:\data\run_T01.ENU.vel. From the tenth transect on, the number stays
                    // unpadded, as in run_T10. The separator is a literal backslash.
                    ext = string.Format("{0}\\{1}_T{2}{3}", Path.GetDirectoryName(path), name, i + 1, extra);
                    if (i + 1 < 10)
                    {
                        ext = string.Format("{0}\\{1}_T0{2}{3}", Path.GetDirectoryName(path), name, i + 1, extra);
                    }

                    var count = _dataSession.AdcpMeasurements[i].DisplayData.Measurement.Samples.Count;

                    var samples = new MovingBoatSampleModel[count];
                    // Copies the sample references into an array, which both passes below index by
                    // j.
                    _dataSession.AdcpMeasurements[i].DisplayData.Measurement.Samples.CopyTo(samples, 0);

                    // First pass: raises maxCell to the largest NumberOfCells among non-null
                    // samples, so the header written next has room for every row of this transect.
                    for (int j = 0; j < count; j++)
                    {
                        if (samples[j] != null && samples[j].RiverData.RiverMoving.NumberOfCells > maxCell)
                        {
                            maxCell = samples[j].RiverData.RiverMoving.NumberOfCells;
                        }
                    }

                    var writeToFile = new StringBuilder();
                    writeToFile.Append(AddHeaderString(maxCell));

                    for (int j = 0; j < count; j++)
                    {
                        // A null sample writes no row, so the file can have fewer rows than the
                        // transect has samples.
                        if (samples[j] != null)
                        {
                            double sampleDepth = samples[j].RiverData.RiverMoving.PResult.BtDepthInM;
                            double sampleDuration = samples[j].RiverData.RiverMoving.Duration.TotalSeconds;
                            var sampleTime = samples[j].RiverData.RiverMoving.SampleTime;
                            // The frequency column converts a fixed constant rather than a value
                            // from the sample, so every row shows the same figure followed by the
                            // display unit's abbreviation.
                            var frequency = Measurements.Frequency.ConvertToDisplayUnit(
                                        3000000.0).ToString()
                                        + Measurements.Frequency.DisplayUnit.Abbreviation;
                            var profileType = samples[j].RiverData.RawDataSample.Adp.ProfileType.ToString();

                            // UTC display first converts the time to universal time. The next
                            // check then converts to local time for data-collection display or for
                            // the M9 and S5 subtypes. Because that check runs last, it decides the
                            // result for those subtypes even under UTC display.
                            if (Measurements.Time.DisplayUnit ==
                                MeasurementTypeImplementations.TimeMeasurementType.Utc)
                            {
                                sampleTime = sampleTime.ToUniversalTime();
                            }
                            if (
                                Measurements.Time.DisplayUnit ==
                                MeasurementTypeImplementations.TimeMeasurementType.DataCollectionTime
                                || _dataSession.AdcpMeasurements[i].AdcpSessionInfo.SystemInfo.InstrumentSubType == "M9" ||
                                _dataSession.AdcpMeasurements[i].AdcpSessionInfo.SystemInfo.InstrumentSubType == "S5")
                            {
                                sampleTime = sampleTime.ToLocalTime();
                            }

                            // These four fields and the three depth fields after them line up with
                            // the seven fixed header columns. Time and numbers are turned into
                            // text by their default ToString, so their form follows the current
                            // culture.
                            writeToFile.Append(samples[j].SampleNumber + ",");
                            writeToFile.Append(sampleTime + ",");
                            writeToFile.Append(frequency + ",");
                            writeToFile.Append(profileType + ",");

                            // Without profile beams, depth, cell size and cell start are written
                            // as zeros and every cell is filled with the missing-value symbol.
                            if (samples[j].GetRiverSample().ProfileBeams == null)
                            {
                                writeToFile.Append("0,0,0,");
                                writeToFile.Append(AppendNaNCells(maxCell));
                            }
                            else
                            {
                                var temp = new StringBuilder();
                                var profileBeams = samples[j].GetRiverSample().ProfileBeams;
                                // Depth, cell size and cell start are converted and formatted in
                                // the depth display unit.
                                writeToFile.Append(
                               Measurements.Depth.ConvertToDisplayUnitAndFormat(
                                   samples[j].RiverData.RiverMoving.PResult.WaterDepthInM) + ",");
                                writeToFile.Append(
                                    Measurements.Depth.ConvertToDisplayUnitAndFormat(
                                        samples[j].RiverData.RiverMoving.PResult.CellSizeInM) + ",");
                                writeToFile.Append(
                                    Measurements.Depth.ConvertToDisplayUnitAndFormat(
                                        samples[j].RiverData.RiverMoving.PResult.CellStartInM) + ",");

                                // Writes exactly maxCell cells of eight fields each, and the last
                                // field of the last cell ends the line. This keeps the row as wide
                                // as the header even when this sample has fewer cells than
                                // maxCell.
                                for (int k = 0; k < maxCell; k++)
                                {
                                    // if there is non-existent data 
                                    if (k > samples[j].RiverData.RiverMoving.NumberOfCells - 1 ||
                                        samples[j].RiverData.RiverMoving.NumberOfCells < 1 || profileBeams[0].CellCount < 1 ||
                                        profileBeams[1].CellCount < 1 || profileBeams[2].CellCount < 1 ||
                                        profileBeams[3].CellCount < 1)
                                    {
                                        // A cell is padded when its index is past this sample's
                                        // cell count, or when any of the first four profile beams
                                        // reports no cells. The eight symbols keep the column
                                        // count.
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        if (k < maxCell - 1)
                                        {
                                            temp.Append(Lang.Exports_NanCellSymbol + ",");
                                        }
                                        else
                                        {
                                            temp.Append(Lang.Exports_NanCellSymbol + "\n");
                                        }
                                    }
                                    else
                                    {
                                        // Cell centre depth is the start plus half a cell plus k
                                        // cells. Example: start 0.5 m, size 0.25 m and k = 2 give
                                        // 0.5 + 0.125 + 0.5 = 1.125 m, the middle of the third
                                        // cell.
                                        temp.Append(Measurements.Depth.ConvertToDisplayUnitAndFormat(
                                            samples[j].RiverData.RiverMoving.PResult.CellStartInM +
                                            samples[j].RiverData.RiverMoving.PResult.CellSizeInM / 2 +
                                            k * samples[j].RiverData.RiverMoving.PResult.CellSizeInM) + ",");
                                        // The four velocity components are converted to the
                                        // water-speed display unit without extra formatting.
                                        temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(
                                            samples[j].RiverData.RiverMoving.PResult.VelocityInMs[0][k]) + ",");
                                        temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(
                                            samples[j].RiverData.RiverMoving.PResult.VelocityInMs[1][k]) + ",");
                                        temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(
                                            samples[j].RiverData.RiverMoving.PResult.VelocityInMs[2][k]) + ",");
                                        temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(
                                            samples[j].RiverData.RiverMoving.PResult.VelocityInMs[3][k]) + ",");

                                        // Horizontal speed uses only the first two components.
                                        // Direction is atan2 of the second over the first, scaled
                                        // by 180/π to degrees between -180 and 180. Example:
                                        // components of 1 and 1 m/s give a speed of about 1.414
                                        // m/s and a direction of 45 degrees.
                                        var speed =
                                                    Math.Sqrt(Math.Pow(samples[j].RiverData.RiverMoving.PResult.VelocityInMs[0][k], 2) + Math.Pow(samples[j].RiverData.RiverMoving.PResult.VelocityInMs[1][k], 2));

                                        var direction = 57.2957795130823 * Math.Atan2(
                                            samples[j].RiverData.RiverMoving.PResult.VelocityInMs[1][k],
                                            samples[j].RiverData.RiverMoving.PResult.VelocityInMs[0][k]);

                                        // In beam coordinates, speed is instead the root of the
                                        // sum of the squares of all four ProfileVelocity values at
                                        // coordinateFlag 0, and direction is fixed at 0, so normal
                                        // speed equals this speed.
                                        if (coordinateSystem == CoordinateSystem.Beam)
                                        {
                                            speed =
                                            Math.Sqrt(Math.Pow(samples[j].RiverData.RiverMoving.ProfileVelocity[coordinateFlag, 0, k], 2) +
                                            Math.Pow(samples[j].RiverData.RiverMoving.ProfileVelocity[coordinateFlag, 1, k],
                                            2) + Math.Pow(samples[j].RiverData.RiverMoving.ProfileVelocity[coordinateFlag, 2, k],
                                            2) + Math.Pow(samples[j].RiverData.RiverMoving.ProfileVelocity[coordinateFlag, 3, k],
                                            2));
                                            direction = 0;
                                        }

                                        // Normal speed is taken from direction before the wrap
                                        // below is applied.
                                        var normalSpeed = Math.Cos(direction * Math.PI / 180.0) * speed;
                                        if (direction >= 360)
                                        {
                                            direction -= 360;
                                        }

                                        // Speed, direction and then normal speed complete the
                                        // eight fields. For non-beam data, normal speed works out
                                        // to the first component: cos of 45 degrees times 1.414
                                        // m/s is 1.0 m/s.
                                        temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(speed) + ",");
                                        temp.Append(Measurements.Angle.ConvertToDisplayUnit(direction) + ",");

                                        // Only the final cell's normal speed ends the line; every
                                        // other cell ends with a comma.
                                        if (k < maxCell - 1)
                                        {
                                            temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(normalSpeed) + ",");
                                        }
                                        else
                                        {
                                            temp.Append(Measurements.WaterSpeed.ConvertToDisplayUnit(normalSpeed) + "\n");
                                        }
                                    }
                                }
                                writeToFile.Append(temp.ToString());
                            }
                        }
                    }
                    // Write to file with the new information
                    try
                    {
                        // Each transect's file is written as soon as its text is built, so a
                        // failure here leaves the files of earlier transects in place.
                        File.WriteAllText(ext, writeToFile.ToString());
                    }
                    catch (Exception f)
                    {
                        // The write error is rethrown as InvalidOperationException carrying only
                        // the original message, without the original exception attached.
                        throw new InvalidOperationException(f.Message);
                    }
                }
            }


        }

        /// <summary>
        /// This will take the total number of cells and fill in the blank cells 
        /// up to the total number of cells with N/A's
        /// </summary>
        /// <param name="numberOfCells">total number of cells</param>
        /// <returns>string with the NaN and the proper spacing</returns>
        private string AppendNaNCells(int numberOfCells)
        {
            // Produces numberOfCells * 8 missing-value fields to match the eight per-cell columns,
            // and the last one ends with a newline instead of a comma. Example: 3 cells give 2 * 8
            // + 7 + 1 = 24 fields. A value of 0 or 1 still writes one cell's eight fields.
            var temp = new StringBuilder();
            for (int i = 0; i < numberOfCells - 1; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    temp.Append(Lang.Exports_NanCellSymbol + ",");
                }
            }
            for (int i = 0; i < 7; i++)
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
            // Builds seven fixed column names, then eight names per cell, each carrying the
            // abbreviation of the current display unit. Only the last cell's normal-velocity name
            // ends the line.
            var temp = new StringBuilder();
            temp.Append(Lang.Exports_Header_StationNumber + ",");
            temp.Append(Lang.Exports_Header_DateTime + ",");
            temp.Append(Lang.Exports_Header_Frequency + " (" + Measurements.Frequency.DisplayUnit.Abbreviation + "),");
            temp.Append(Lang.Exports_Header_ProfileType + ",");
            temp.Append(Lang.Exports_Header_Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");
            temp.Append(Lang.Exports_Header_CellSize + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");
            temp.Append(Lang.Exports_Header_CellStart + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");

            // Cell numbers start at 1, so names read as the cell prefix followed by 1, 2 and so
            // on.
            for (int i = 1; i <= numberOfCells; i++)
            {
                string cell = Lang.Exports_CellPrefix + i + " ";
                temp.Append(cell + Lang.Exports_Header_Location + " (" + Measurements.Distance.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_VelocityPrefix + "1 (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_VelocityPrefix + "2 (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_VelocityPrefix + "3 (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_VelocityPrefix + "4 (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_SpeedPrefix + " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");
                temp.Append(cell + Lang.Exports_DirectionPrefix + " (" + Measurements.Angle.DisplayUnit.Abbreviation + "),");
                if (i < numberOfCells)
                {
                    temp.Append(cell + Lang.Exports_NormalVelocityPrefix + " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");
                }
                else
                {
                    temp.Append(cell + Lang.Exports_NormalVelocityPrefix + " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + ")\n");
                }
            }

            return temp.ToString();
        }

        #endregion
    }
}
