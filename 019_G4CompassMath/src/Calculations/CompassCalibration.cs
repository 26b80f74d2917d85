/*
 * Calibrates a compass that pairs a magnetometer with an accelerometer, working from recorded
 * samples. For each fit type it fits hard-iron offsets, soft-iron scales and a rotation, then
 * scores each fit by how much the corrected field magnitudes spread. The fit with the lowest score
 * becomes MasterPass. Samples arrive through the loaders, AddRawData or RawData; ComputeAll or the
 * .ccal loader turns them into passes, and the corrected heading/pitch/roll, coverage bands,
 * compass check and 36-point heading error line are then derived from MasterPass.Coefs and
 * CompSetup's alignment. The RS matrix inside the coefficients has to be built by
 * ComputeRsCoefficients before the check and the error line run, because both correct points
 * through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using G4CompassMath.Data;
using G4CompassMath.Enums;
using G4CompassMath.EllipsoidMath;
using G4CompassMath.Globals;
using DotNumerics.LinearAlgebra;

namespace G4CompassMath.Calculations
{
    /// <summary>
    /// Shared state kept in step: after AddRawData or ComputeAll, RawPoints and RawHpr hold one
    /// entry per RawData sample, and ComputeCorrectedHpr appends one CorrectedHpr entry per sample.
    /// ComputeMagneticErrorLine reads RawData[m] for every index of CorrectedHpr, so those two
    /// lists must keep the same order and length.
    /// </summary>
    public class CompassCalibration
    {
        /// <summary>
        /// The list arguments are copied into new List instances, so adding to or removing from the
        /// caller's lists afterwards does not change this object; the elements themselves are not
        /// copied here. CompSetup is taken from compSetup, and CompCheck is left unset.
        /// </summary>
        public CompassCalibration(int expectedNumberOfPasses,
                                  CompassSetup compassSetup,
                                  CalSetup masterCalSetup,
                                  List<CalSample> rawData,
                                  List<CalPoint> rawPoints,
                                  List<CalPass> passes,
                                  List<Hpr> rawHpr,
                                  List<Hpr> correctedHpr,
                                  CalPass masterPass,
                                  List<String> messages,
                                  DateTime calibrationTime,
                                  TimeSpan calibrationDuration,
                                  CalInfo fcal,
                                  CalInfo tempCal,
                                  CompassCalTiltScore ccTiltScore,
                                  CoverageAnalyzer coverageAnalyzerPitch,
                                  CoverageAnalyzer coverageAnalyzerRoll,
                                  CheckPlotPolyLine magneticErrorCheckLine,
                                  CompassSetup compSetup)
        {
            ExpectedNumberOfPasses = expectedNumberOfPasses;
            CompSetup = compSetup;
            MasterCalSetup = masterCalSetup;
            RawData = new List<CalSample>(rawData);
            RawPoints = new List<CalPoint>(rawPoints);
            Passes = new List<CalPass>(passes);
            RawHpr = new List<Hpr>(rawHpr);
            CorrectedHpr = new List<Hpr>(correctedHpr);
            MasterPass = masterPass;
            Messages = new List<String>(messages);
            CalibrationTime = calibrationTime;
            CalibrationDuration = calibrationDuration;
            Fcal = fcal;
            TempCal = tempCal;
            TiltScore = ccTiltScore;
            CoverageAnalyzerPitch = coverageAnalyzerPitch;
            CoverageAnalyzerRoll = coverageAnalyzerRoll;
            MagneticErrorCheckLine = magneticErrorCheckLine;
        }

        /// <summary>
        /// Starts from the same empty state as the parameterless constructor and then loads a .ccal
        /// file into it.
        /// </summary>
        public CompassCalibration(string fileName)
        {
            ExpectedNumberOfPasses = 0;
            CompSetup = new CompassSetup();
            MasterCalSetup = new CalSetup();
            RawData = new List<CalSample>();
            RawPoints = new List<CalPoint>();
            Passes = new List<CalPass>();
            RawHpr = new List<Hpr>();
            CorrectedHpr = new List<Hpr>();
            MasterPass = new CalPass();
            Messages = new List<String>();
            CalibrationTime = System.DateTime.Now;
            CalibrationDuration = TimeSpan.Zero;
            Fcal = new Data.CalInfo();
            TempCal = new Data.CalInfo();
            TiltScore = new CompassCalTiltScore();
            CoverageAnalyzerPitch = new CoverageAnalyzer();
            CoverageAnalyzerRoll = new CoverageAnalyzer();
            MagneticErrorCheckLine = new CheckPlotPolyLine();
            
            // The bool result is dropped here. When the file is missing, the object stays in the
            // reset state. When the file has no sample lines, any setup lines it did contain have
            // already been applied to CompSetup.
            LoadRiverSurveyorCompassCalFromFile(fileName);
        }

        /// <summary>
        /// Builds an empty calibration. CompCheck stays null until ComputeAll or the .ccal loader
        /// creates it, so members that call into CompCheck should run after one of those.
        /// </summary>
        public CompassCalibration()
        {
            ExpectedNumberOfPasses = 0;
            CompSetup = new CompassSetup();
            MasterCalSetup = new CalSetup();
            RawData = new List<CalSample>();
            RawPoints = new List<CalPoint>();
            Passes = new List<CalPass>();
            RawHpr = new List<Hpr>();
            CorrectedHpr = new List<Hpr>();
            MasterPass = new CalPass();
            Messages = new List<string>();
            CalibrationTime = System.DateTime.Now;
            CalibrationDuration = TimeSpan.Zero;
            Fcal = new Data.CalInfo();
            TempCal = new Data.CalInfo();
            TiltScore = new CompassCalTiltScore();
            CoverageAnalyzerPitch = new CoverageAnalyzer();
            CoverageAnalyzerRoll = new CoverageAnalyzer();
            MagneticErrorCheckLine = new CheckPlotPolyLine();
        }

        /// <summary>
        /// ComputeAll sets this from the cal type and the cell size before any pass is computed;
        /// the constructors that create an empty state leave it at 0.
        /// </summary>
        public int ExpectedNumberOfPasses { get; set; }
        public CompassSetup CompSetup { get; set; }
        /// <summary>
        /// This is null after the parameterless constructor; ComputeAll and the .ccal loader create
        /// it, and ClearAll only resets its results or points when it exists.
        /// </summary>
        public CompassCheck CompCheck { get; set; }
        public CalSetup MasterCalSetup { get; set; }
        public List<CalSample> RawData { get; set; }
        public List<CalPoint> RawPoints { get; set; }
        /// <summary>
        /// Each ComputePass call that reaches the fitting code appends a snapshot here. That
        /// includes the hard-iron helper pass run inside a 2.5D fit and the NoCal pass run in Auto
        /// mode. The Auto and auto-cell branches add only through their inner calls.
        /// </summary>
        public List<CalPass> Passes { get; set; }
        public List<Hpr> RawHpr { get; set; }
        public List<Hpr> CorrectedHpr { get; set; }
        public CalPass MasterPass { get; set; }
        /// <summary>
        /// ComputePass adds progress and statistics lines here, and ClearAll empties it.
        /// </summary>
        public List<string> Messages { get; set; }
        public CoverageAnalyzer CoverageAnalyzerPitch { get; set; }
        public CoverageAnalyzer CoverageAnalyzerRoll { get; set; }
        public CompassCalTiltScore TiltScore { get; set; }
        public CheckPlotPolyLine MagneticErrorCheckLine { get; set; }

        public DateTime CalibrationTime { get; set; }
        public TimeSpan CalibrationDuration { get; set; }

        public CalInfo Fcal { get; set; }
        public CalInfo TempCal { get; set; }

        /// <summary>
        /// Reads a line-prefixed .ccal file. Lines starting with '$' are samples; the prefixes SO:,
        /// CO:, SystemOrientation:, MPCALM:, AlignmentMatrix:, CHECK:, SOLUTION:, CAL_TIME:,
        /// CAL_DURATION: and PPC: each set one piece of state. Any other line is ignored. The
        /// stored coefficients are applied as they are rather than refitted, and the derived
        /// results are then rebuilt from them.
        /// </summary>
        private bool LoadRiverSurveyorCompassCalFromFile(string fileName)
        {
            // Raw data, the compass setup, the passes and the check points are wiped first, so the
            // file contents replace the state entirely instead of merging into it.
            ClearAll(true);

            //$ = cal samples
            //CHECK: = check samples  $REF=123.4$X12.4Y43.3Z43.3U12.3V33.2W23.3
            //SOLUTION:name
            //SO:orientation
            //MPCALM:hiX,hiY,hiZ,ssX,ssY,ssZ
            //MPMAT:11,12,13,21,22,23,31,32,33
            //AlignmentMatrix:11,12,13,21,22,23,31,32,33
            //CAL_TIME:yyyy/MM/dd HH:mm:ss
            //CAL_DURATION:seconds
            //Passed/Failed
            //Error from calibration: deg
            //Mean Magnitude: number
            //Pitch: 35.0/45.0  Roll: 35.0/45.0

            if (!File.Exists(fileName))
            {
                return false;
            }
            // The whole file is read at once, so file errors such as a lock or missing permission
            // surface as exceptions from ReadAllLines, not as a false result.
            string[] lineArray = File.ReadAllLines(fileName);

            // These defaults remain when the file has no CAL_TIME or CAL_DURATION line.
            CalibrationTime = DateTime.Now;
            CalibrationDuration = TimeSpan.Zero;


            // Only CR, LF and tab are stripped from the ends, so a line with leading spaces does
            // not match any prefix and is skipped.
            char[] charsToTrim = { '\r', '\n', '\t' };
            List<CalSample> rawCalSampleData = new List<CalSample>();
            string solutionName = "empty";
            // Used as the average points per cell when the file has no PPC line.
            double pointsPerCell = 1.0;
            List<CheckPoint> checkPoints = new List<CheckPoint>();
            foreach (string ccalLine in lineArray)
            {
                string line = ccalLine.Trim(charsToTrim);

                //$X6644Y1234Z4322U34323V252425W262728
                if (line.StartsWith("$"))
                {
                    CalSample rawSample = new CalSample();
                    // The leading '$' is removed before parsing. A sample line that does not split
                    // into exactly seven parts is dropped silently.
                    if (ParseSampleLine(line.TrimStart(new char[] { '$' }), ref rawSample))
                    {
                        rawCalSampleData.Add(rawSample);
                    }
                }
                else if (line.StartsWith("OLD_SCORE:"))//old label being ignored for now
                {
                    continue;
                }
                else if (line.StartsWith("SO:"))
                {
                    // SO: and CO: both set the compass orientation, and a later line overwrites an
                    // earlier one. Byte.Parse throws on text that is not a number from 0 to 255,
                    // and that exception escapes the loader.
                    byte orientationByte = Byte.Parse(line.Remove(0, 3));
                    CompSetup.CompassOrientation = (CompassOrientation)(orientationByte);
                }
                else if (line.StartsWith("CO:"))
                {
                    byte orientationByte = Byte.Parse(line.Remove(0, 3));
                    CompSetup.CompassOrientation = (CompassOrientation)(orientationByte);
                }
                else if (line.StartsWith("SystemOrientation:"))
                {
                    // 18 is the length of "SystemOrientation:", so only the number after the
                    // prefix is parsed.
                    byte systemOrientation = Byte.Parse(line.Remove(0, 18));
                    CompSetup.SystemOrientation = (SystemOrientation)(systemOrientation);
                }
                else if (line.StartsWith("MPCALM:"))
                {
                    // The fields are read interleaved per axis: hard X, soft X, hard Y, soft Y,
                    // hard Z, soft Z, then nine rotation values in row-major order. This matches
                    // the order SaveToCcalFile writes.
                    string subcorrectedLine = line.Remove(0, 7);
                    string[] ma = subcorrectedLine.Split(new[] { ',' });
                    if (ma.Length >= 6)
                    {
                        // Resetting first means that a line with 6 to 14 fields leaves the
                        // rotation at whatever Reset sets, while the offsets and scales come from
                        // the file.
                        MasterPass.Coefs.Reset();
                        MasterPass.Coefs.HardIronOffsets.X = Double.Parse(ma[0]);
                        MasterPass.Coefs.HardIronOffsets.Y = Double.Parse(ma[2]);
                        MasterPass.Coefs.HardIronOffsets.Z = Double.Parse(ma[4]);

                        MasterPass.Coefs.SoftIronScales.X = Double.Parse(ma[1]);
                        MasterPass.Coefs.SoftIronScales.Y = Double.Parse(ma[3]);
                        MasterPass.Coefs.SoftIronScales.Z = Double.Parse(ma[5]);

                        // The rotation is read only when all nine values are present after the six
                        // offsets and scales, i.e. at least 15 comma-separated fields.
                        if (ma.Length >= 15)
                        {
                            MasterPass.Coefs.RotationMatrix[0, 0] = Double.Parse(ma[6]);
                            MasterPass.Coefs.RotationMatrix[0, 1] = Double.Parse(ma[7]);
                            MasterPass.Coefs.RotationMatrix[0, 2] = Double.Parse(ma[8]);
                            MasterPass.Coefs.RotationMatrix[1, 0] = Double.Parse(ma[9]);
                            MasterPass.Coefs.RotationMatrix[1, 1] = Double.Parse(ma[10]);
                            MasterPass.Coefs.RotationMatrix[1, 2] = Double.Parse(ma[11]);
                            MasterPass.Coefs.RotationMatrix[2, 0] = Double.Parse(ma[12]);
                            MasterPass.Coefs.RotationMatrix[2, 1] = Double.Parse(ma[13]);
                            MasterPass.Coefs.RotationMatrix[2, 2] = Double.Parse(ma[14]);
                        }
                    }
                }
                else if (line.StartsWith("AlignmentMatrix:"))
                {
                    // 16 is the length of "AlignmentMatrix:". The nine values fill the matrix row
                    // by row, and a line with fewer than nine fields leaves the alignment
                    // unchanged.
                    string subaligmentLine = line.Remove(0, 16);
                    string[] ma = subaligmentLine.Split(new[] { ',' });
                    if (ma.Length >= 9)
                    {
                        CompSetup.AlignmentMatrix[0, 0] = Double.Parse(ma[0]);
                        CompSetup.AlignmentMatrix[0, 1] = Double.Parse(ma[1]);
                        CompSetup.AlignmentMatrix[0, 2] = Double.Parse(ma[2]);

                        CompSetup.AlignmentMatrix[1, 0] = Double.Parse(ma[3]);
                        CompSetup.AlignmentMatrix[1, 1] = Double.Parse(ma[4]);
                        CompSetup.AlignmentMatrix[1, 2] = Double.Parse(ma[5]);

                        CompSetup.AlignmentMatrix[2, 0] = Double.Parse(ma[6]);
                        CompSetup.AlignmentMatrix[2, 1] = Double.Parse(ma[7]);
                        CompSetup.AlignmentMatrix[2, 2] = Double.Parse(ma[8]);
                    }
                }
                else if (line.StartsWith("CHECK:"))
                {
                    // Example: "CHECK:$REF123.4$X12.4Y43.3Z43.3U12.3V33.2W23.3" leaves subLine as
                    // "$REF123.4$X12.4...". Without $REF, the reference heading stays NaN and
                    // subLine starts with "$X".
                    string subLine = line.Remove(0, 6);

                    string subLine2 = subLine;
                    CheckPoint checkPoint = new CheckPoint()
                        {
                            ReferenceHeading = Double.NaN
                        };
                    //check for ref heading
                    if (subLine.StartsWith("$REF"))
                    {
                        // Dropping "$REF" gives "123.4$X12.4Y..."; the text before the next '$' is
                        // the reference heading, 123.4.
                        subLine2 = subLine.Remove(0, 4);
                        string[] refStrData = subLine2.Split('$');
                        checkPoint.ReferenceHeading = Double.Parse(refStrData[0]);
                    }

                    CalSample rawSample = new CalSample();
                    // The remaining text still carries "123.4$" or "$" in front of the X.
                    // Splitting on the axis letters puts that text into part 0, which
                    // ParseSampleLine ignores, so the sample values still parse.
                    if (ParseSampleLine(subLine2, ref rawSample))
                    {
                        checkPoint.RawSample = rawSample;

                        if (CompCheck == null)
                        {
                            CompCheck = new CompassCheck();
                        }
                        checkPoints.Add(checkPoint);
                    }
                }
                else if (line.StartsWith("SOLUTION:"))
                {
                    // The name is kept in a local and assigned to MasterPass after the loop, so
                    // only the last SOLUTION line counts.
                    solutionName = line.Remove(0, "SOLUTION:".Length);
                }
                else if (line.StartsWith("CAL_TIME:"))
                {
                    DateTime cTime;
                    // The text is parsed with the current culture. SaveToCcalFile writes
                    // yyyy/MM/dd HH:mm:ss, and a value that cannot be parsed gives
                    // DateTime.MinValue instead of an exception.
                    if (!DateTime.TryParse(line.Remove(0, "CAL_TIME:".Length), out cTime))
                    {
                        cTime = DateTime.MinValue;
                    }
                    CalibrationTime = cTime;
                }
                else if (line.StartsWith("CAL_DURATION:"))
                {
                    // The value is in seconds; SaveToCcalFile writes it with two decimals. Unlike
                    // CAL_TIME, bad text here throws.
                    CalibrationDuration = TimeSpan.FromSeconds(Double.Parse(line.Remove(0, "CAL_DURATION:".Length)));
                }
                else if (line.StartsWith("PPC:"))
                {
                    // The value written by SaveToCcalFile from
                    // MasterPass.Statistics.AvgPointsPerCell. It comes back into
                    // ComputeStatistics, so the reloaded score string shows the same points per
                    // cell.
                    pointsPerCell = Double.Parse(line.Remove(0, "PPC:".Length));
                }
            }

            // Without samples nothing is computed. Orientation and alignment lines read above have
            // already been written into CompSetup.
            if (rawCalSampleData.Count == 0)
            {
                return false;
            }
            // AddRawData runs after the loop so that orientation and alignment lines apply to
            // RawHpr wherever they sit in the file, even after the samples.
            AddRawData(rawCalSampleData, rawCalSampleData.Count);

            // MasterPass reuses the coefficients from the MPCALM line and is not refitted. The
            // corrected data, statistics, corrected HPR and coverage are rebuilt from those
            // coefficients and the reloaded samples.
            MasterPass.Name = solutionName;
            MasterPass.Setup = MasterCalSetup;
            MasterPass.InputData = new List<CalPoint>(RawPoints);
            ComputeCorrectedData(MasterPass);
            ComputeStatistics(MasterPass, pointsPerCell);
            ComputeCorrectedHpr(MasterPass.Coefs);
            RunCoverageAnalyzer();

            // The RS matrix is derived only after the loaded scales and rotation are in place. The
            // check and ComputeMagneticErrorLine correct points through it, so it must come before
            // them. A property cannot be passed by ref, which is why the coefficients go through a
            // local.
            Data.CalCoefficients coefs = MasterPass.Coefs;
            ComputeRsCoefficients(ref coefs);
            MasterPass.Coefs = coefs;

            // The check is rebuilt from the parsed CHECK points and bound to this calibration,
            // then recomputed against the loaded coefficients.
            CompCheck = new CompassCheck {CompassCalibrationForCheck = this, Points = checkPoints};
            CompCheck.RecomputeAll();
            ComputeMagneticErrorLine();

            return true;
        }

        /// <summary>
        /// Splits on the six axis letters and reads the values by position, so the fields must
        /// appear in the order X, Y, Z, U, V, W. For "X6644Y1234Z4322U34323V252425W262728" the
        /// parts are "", "6644", "1234", "4322", "34323", "252425", "262728"; part 0 is whatever
        /// came before X and is ignored.
        /// </summary>
        static bool ParseSampleLine(string line, ref CalSample sampleIn)
        {
            char[] separatorChars = { 'X', 'Y', 'Z', 'U', 'V', 'W' };
            string[] maStrings = line.Trim().Split(separatorChars);
            // A missing letter or an extra one changes the part count, and the line is rejected
            // without touching sampleIn. Numbers that fail to parse throw instead.
            if (maStrings.Length != 7)
            {
                return false;
            }

            CalSample rawSample = new CalSample();
            // Each value passes through float, so it keeps only single precision; for example
            // 262728.123 is stored as about 262728.125.
            rawSample.M.X = (float)Double.Parse(maStrings[1]);
            rawSample.M.Y = (float)Double.Parse(maStrings[2]);
            rawSample.M.Z = (float)Double.Parse(maStrings[3]);
            rawSample.A.X = (float)Double.Parse(maStrings[4]);
            rawSample.A.Y = (float)Double.Parse(maStrings[5]);
            rawSample.A.Z = (float)Double.Parse(maStrings[6]);
            sampleIn = rawSample;
            return true;
        }

        /// <summary>
        /// Writes the format that LoadRiverSurveyorCompassCalFromFile reads. It refuses to
        /// overwrite an existing file and returns false instead. Any exception during writing also
        /// returns false, possibly after part of the file has been written.
        /// </summary>
        public bool SaveToCcalFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    return false;
                }
                StreamWriter sw = File.CreateText(filePath);

                for (int cc = 0; cc < RawData.Count; cc++)
                {
                    CalSample sample = RawData[cc];
                    // Each sample is written as "$X...Y...Z...U...V...W..." with one decimal, so a
                    // reload rounds every value to 0.1.
                    string st = "$X" + sample.M.X.ToString("F1") + "Y" + sample.M.Y.ToString("F1") + "Z" + sample.M.Z.ToString("F1");
                    st += "U" + sample.A.X.ToString("F1") + "V" + sample.A.Y.ToString("F1") + "W" + sample.A.Z.ToString("F1");
                    sw.WriteLine(st);
                }

                // This format can be read back by the loader's DateTime.TryParse.
                sw.WriteLine("CAL_TIME:" + CalibrationTime.ToString("yyyy/MM/dd HH:mm:ss"));
                sw.WriteLine("CAL_DURATION:" + CalibrationDuration.TotalSeconds.ToString("F2"));
                sw.WriteLine("SOLUTION:" + MasterPass.Name);
                // Saved with four decimals and read back as the loader's points per cell.
                sw.WriteLine("PPC:" + MasterPass.Statistics.AvgPointsPerCell.ToString("F4"));
                // The orientation is always written under CO:; the loader accepts both SO: and
                // CO:.
                sw.WriteLine("CO:" + (int)CompSetup.CompassOrientation);
                sw.WriteLine("SystemOrientation:" + (int)CompSetup.SystemOrientation);
                sw.WriteLine("AlignmentMatrix:" + CompSetup.AlignmentMatrix[0, 0].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[0, 1].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[0, 2].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[1, 0].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[1, 1].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[1, 2].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[2, 0].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[2, 1].ToString("F6") + "," +
                                                  CompSetup.AlignmentMatrix[2, 2].ToString("F6"));
                // Interleaved per axis (hard X, soft X, hard Y, ...) followed by the rotation in
                // row-major order, the exact layout the MPCALM parser expects.
                sw.WriteLine("MPCALM:" + MasterPass.Coefs.HardIronOffsets.X.ToString("F6") + "," +
                                         MasterPass.Coefs.SoftIronScales.X.ToString("F6") + "," +
                                         MasterPass.Coefs.HardIronOffsets.Y.ToString("F6") + "," +
                                         MasterPass.Coefs.SoftIronScales.Y.ToString("F6") + "," +
                                         MasterPass.Coefs.HardIronOffsets.Z.ToString("F6") + "," +
                                         MasterPass.Coefs.SoftIronScales.Z.ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[0, 0].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[0, 1].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[0, 2].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[1, 0].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[1, 1].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[1, 2].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[2, 0].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[2, 1].ToString("F6") + "," +
                                         MasterPass.Coefs.RotationMatrix[2, 2].ToString("F6"));
                // The threshold is 0.5 degrees on CalErrorInDegrees, which
                // ComputeMagneticErrorLine sets to the largest absolute heading error. When that
                // value is NaN the comparison is false, so "Passed Calibration" is written.
                sw.WriteLine(MasterPass.Statistics.CalErrorInDegrees > 0.5 ? "Failed Calibration. Please Repeat Calibration!" : "Passed Calibration");

                // This line, the magnitude line and the Pitch/Roll band line have no prefix the
                // loader recognises, so they are skipped on reload.
                sw.WriteLine("Error from calibration: " + MasterPass.Statistics.CalErrorInDegrees.ToString("F2") + " deg");
                sw.WriteLine("Mean Magnitude: " + MasterPass.Statistics.MeanMagnitude.ToString("F2"));
                sw.WriteLine("Pitch: " + TiltScore.PitchBandMinInDegrees + "/" + TiltScore.PitchBandMaxInDegrees + "  Roll: " + TiltScore.RollBandMinInDegrees + "/" + TiltScore.RollBandMaxInDegrees);

                // Save check points
                if (CompCheck != null)
                {
                    int numPoints = CompCheck.Points.Count;
                    for (int n = 0; n < numPoints; n++)
                    {
                        CheckPoint cp = CompCheck.Points[n];
                        CalSample sample = cp.RawSample;
                        string line = "CHECK:";
                        // A check point without a reference heading stores NaN, and it is saved
                        // without $REF so the loader restores NaN for it.
                        if (!Double.IsNaN(cp.ReferenceHeading))
                        {
                            line += "$REF" + cp.ReferenceHeading.ToString("F1");
                        }
                        line += "$X" + sample.M.X.ToString("F1") + "Y" + sample.M.Y.ToString("F1") + "Z" + sample.M.Z.ToString("F1");
                        line += "U" + sample.A.X.ToString("F1") + "V" + sample.A.Y.ToString("F1") + "W" + sample.A.Z.ToString("F1"); 
                        sw.WriteLine(line);
                    }
                }

                // Closing flushes the buffered writer. The lines above are only guaranteed to be
                // on disk once this call returns.
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one line per sample with six space-separated values: mag X Y Z, then accel X Y Z,
        /// each with one decimal. CreateText overwrites an existing file.
        /// </summary>
        public bool SaveRawMagAccDataToFile(string filePath)
        {
            try
            {
                StreamWriter sw = File.CreateText(filePath);

                int dataCount = RawData.Count;
                for (int cc = 0; cc < dataCount; cc++)
                {
                    CalSample csample = RawData[cc];
                    string st = csample.M.X.ToString("F1") + " " +
                                csample.M.Y.ToString("F1") + " " +
                                csample.M.Z.ToString("F1") + " " +
                                csample.A.X.ToString("F1") + " " +
                                csample.A.Y.ToString("F1") + " " +
                                csample.A.Z.ToString("F1");
                    sw.WriteLine(st);
                }
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces RawData before reading, so a failure part-way through leaves only the rows read
        /// so far. RawPoints and RawHpr are not touched here; ComputeAll rebuilds them from
        /// RawData.
        /// </summary>
        public bool LoadRawMagAccDataFromFile(string filePath)
        {
            try
            {
                RawData = new List<CalSample>();
                using (System.IO.StreamReader file = new System.IO.StreamReader(filePath))
                {
                    while (!file.EndOfStream)
                    {
                        string dataLine = file.ReadLine();

                        if (!string.IsNullOrEmpty(dataLine))
                        {
                            // Fields are split on single spaces, so two spaces in a row create an
                            // empty field, and double.Parse throws on it.
                            string[] lineData = dataLine.Split(' ');
                            if (lineData.Length < 6)
                            {
                                // A line with fewer than six fields ends the load with false,
                                // keeping the rows already added.
                                return false;
                            }

                            CalSample cs = new CalSample();
                            cs.M.X = double.Parse(lineData[0]);
                            cs.M.Y = double.Parse(lineData[1]);
                            cs.M.Z = double.Parse(lineData[2]);

                            cs.A.X = double.Parse(lineData[3]);
                            cs.A.Y = double.Parse(lineData[4]);
                            cs.A.Z = double.Parse(lineData[5]);

                            RawData.Add(cs);
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes RawHpr as comma-separated heading, pitch, roll and tilt in degrees, two decimals
        /// each, one sample per line.
        /// </summary>
        public bool SaveRawHprDataToFile(string filePath)
        {
            try
            {
                StreamWriter sw = File.CreateText(filePath);
                for (int n = 0; n < RawHpr.Count; n++)
                {
                    Hpr hpr = RawHpr[n];
                    string st = hpr.HeadingDeg.ToString("F2") + "," + hpr.PitchDeg.ToString("F2") + "," + hpr.RollDeg.ToString("F2") + "," + hpr.TiltDeg.ToString("F2");
                    sw.WriteLine(st);
                }
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same layout as the raw HPR file, taken from CorrectedHpr. That list is empty until
        /// ComputeAll, the .ccal loader or ChangeAlignmentAndRecomputeResults fills it.
        /// </summary>
        public bool SaveCorrectedHprDataToFile(string filePath)
        {
            try
            {
                StreamWriter sw = File.CreateText(filePath);
                for (int n = 0; n < CorrectedHpr.Count; n++)
                {
                    Hpr hpr = CorrectedHpr[n];
                    string st = hpr.HeadingDeg.ToString("F2") + "," + hpr.PitchDeg.ToString("F2") + "," + hpr.RollDeg.ToString("F2") + "," + hpr.TiltDeg.ToString("F2");
                    sw.WriteLine(st);
                }
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the alignment matrix row by row on a single line, four decimals per value, each
        /// followed by a space. LoadCompassAligmentFromTextFile reads this line back.
        /// </summary>
        public bool SaveCompassAlignmentToFile(string filePath)
        {
            try
            {
                StreamWriter sw = File.CreateText(filePath);
                string line = "";
                for (int r = 0; r < CompSetup.AlignmentMatrix.GetLength(0); r++)
                {
                    for (int c = 0; c < CompSetup.AlignmentMatrix.GetLength(1); c++)
                    {
                        line += (CompSetup.AlignmentMatrix[r, c]).ToString("F4") + " ";
                    }
                }
                sw.Write(line);
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads only the first line. The trailing space from the save gives ten split parts, so
        /// the check for at least nine accepts it.
        /// </summary>
        public bool LoadCompassAligmentFromTextFile(string filePath)
        {
            try
            {
                string alignmentLine;
                using (System.IO.StreamReader objReader = System.IO.File.OpenText(filePath))
                {
                    alignmentLine = objReader.ReadLine();
                }

                if (alignmentLine == null)
                {
                    return false;
                }

                string[] alignment = alignmentLine.Split(' ');

                if (alignment.Length < 9)
                {
                    return false;
                }

                // Fills the matrix row-major in place. No derived results are recomputed;
                // ChangeAlignmentAndRecomputeResults does that.
                int index = 0;
                for(int x = 0; x < 3;x++)
                {
                    for(int y = 0; y < 3;y++)
                    {
                        CompSetup.AlignmentMatrix[x, y] = double.Parse(alignment[index]);
                        index++;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes four lines: the rotation matrix row-major, the RS matrix in the same index order,
        /// the hard-iron offsets with two decimals, and the soft-iron scales with four decimals.
        /// Each value is followed by a space.
        /// </summary>
        public bool SaveCompassCoefficientsToFile(string filePath)
        {
            try
            {
                StreamWriter sw = File.CreateText(filePath);
                string line = "";
                string rsline = "";
                string hard = "";
                string soft = "";

                hard = MasterPass.Coefs.HardIronOffsets.X.ToString("F2") + " " + MasterPass.Coefs.HardIronOffsets.Y.ToString("F2") + " " + MasterPass.Coefs.HardIronOffsets.Z.ToString("F2");
                soft = MasterPass.Coefs.SoftIronScales.X.ToString("F4") + " " + MasterPass.Coefs.SoftIronScales.Y.ToString("F4") + " " + MasterPass.Coefs.SoftIronScales.Z.ToString("F4");

                int i = 0;
                for (int r = 0; r < MasterPass.Coefs.RotationMatrix.GetLength(0); r++)
                {
                    for (int c = 0; c < MasterPass.Coefs.RotationMatrix.GetLength(1); c++)
                    {
                        line += MasterPass.Coefs.RotationMatrix[r, c].ToString("F4") + " ";
                        // Index i runs 0 to 8 along with row r and column c, so RS entry i sits in
                        // the same position on its line as rotation entry [r, c].
                        rsline += MasterPass.Coefs.RsSoftIronMatrix3X3[i].ToString("F4") + " ";
                        i++;
                    }

                }

                sw.WriteLine(line);
                sw.WriteLine(rsline);
                sw.WriteLine(hard);
                sw.WriteLine(soft);
                sw.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the four lines written by SaveCompassCoefficientsToFile into MasterPass.Coefs. The
        /// RS matrix is taken as stored, not derived again from the loaded scales and rotation. A
        /// short or empty line returns false before anything is changed.
        /// </summary>
        public bool LoadCompassCoefficientsFromTextFile(string filePath)
        {
            try
            {
                string line;
                string rsline;
                string hard;
                string soft;
                using (System.IO.StreamReader objReader = System.IO.File.OpenText(filePath))
                {
                    line = objReader.ReadLine();
                    rsline = objReader.ReadLine();
                    hard = objReader.ReadLine();
                    soft = objReader.ReadLine();
                }

                // ReadLine returns null past the end of the file, so a file with fewer than four
                // lines also fails this check.
                if (string.IsNullOrEmpty(line) || string.IsNullOrEmpty(rsline) || string.IsNullOrEmpty(hard) || string.IsNullOrEmpty(soft))
                {
                    return false;
                }

                string[] lineStr = line.Split(' ');
                string[] rslineStr = rsline.Split(' ');
                string[] hardStr = hard.Split(' ');
                string[] softStr = soft.Split(' ');

                if (lineStr.Length < 9 || rslineStr.Length < 9 || hardStr.Length < 3 || softStr.Length < 3)
                {
                    return false;
                }

                int index = 0;
                for (int x = 0; x < 3; x++)
                {
                    for (int y = 0; y < 3; y++)
                    {
                        MasterPass.Coefs.RotationMatrix[x, y] = double.Parse(lineStr[index]);
                        MasterPass.Coefs.RsSoftIronMatrix3X3[index] = double.Parse (rslineStr[index]);
                        index++;
                    }
                }

                MasterPass.Coefs.HardIronOffsets.X = double.Parse (hardStr[0]);
                MasterPass.Coefs.HardIronOffsets.Y = double.Parse (hardStr[1]);
                MasterPass.Coefs.HardIronOffsets.Z = double.Parse (hardStr[2]);

                MasterPass.Coefs.SoftIronScales.X = double.Parse (softStr[0]);
                MasterPass.Coefs.SoftIronScales.Y = double.Parse (softStr[1]);
                MasterPass.Coefs.SoftIronScales.Z = double.Parse (softStr[2]);

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds both coverage analyzers from CorrectedHpr, with heading plotted against pitch
        /// in one and against roll in the other. It then sets the TiltScore bands, so CorrectedHpr
        /// has to be filled first.
        /// </summary>
        public void RunCoverageAnalyzer()
        {
            // Each analyzer gets its own setup: Compute writes the cell heights of its passes into it.
            Func<CoverageSetup> newCovSetup = () => new CoverageSetup()
                {
                    CellHeight = 0.0,
                    CellWidth = 20.00,
                    MaxUndefinedVerticalStripInDegrees = 60,
                    MaxUndefinedHorizontalStripInDegrees = 80
                };

            // Fresh analyzers mean a rerun after new corrected HPR does not mix in points from
            // earlier runs.
            CoverageAnalyzerPitch = new CoverageAnalyzer();
            CoverageAnalyzerRoll = new CoverageAnalyzer();
            int n = CorrectedHpr.Count;
            for (int m = 0; m < n; m++)
            {
                Hpr hpr = new Hpr(CorrectedHpr[m].HeadingDeg,
                                  CorrectedHpr[m].PitchDeg,
                                  CorrectedHpr[m].RollDeg,
                                  CorrectedHpr[m].TiltDeg);
                // The analyzers are renewed above, so they hold only the current points.
                CoverageAnalyzerPitch.AddPoint(hpr.HeadingDeg, hpr.PitchDeg);
                CoverageAnalyzerRoll.AddPoint(hpr.HeadingDeg, hpr.RollDeg);
            }

            CoverageAnalyzerPitch.Compute(newCovSetup());
            CoverageAnalyzerRoll.Compute(newCovSetup());

            CoverageMap pitchMap = CoverageAnalyzerPitch.GetMap();
            CoverageMap rollMap = CoverageAnalyzerRoll.GetMap();

            // Both bands get the width of the wider tilt span, each centred on its own mean.
            // Example: pitch from -10 to 30 gives mean 10 and span 40; roll from -20 to 20 gives
            // mean 0 and span 40. The result is a pitch band of -10..30 and a roll band of
            // -20..20.
            double meanPitch = ((pitchMap.Score.MaxTilt) + (pitchMap.Score.MinTilt)) * 0.5;
            double diffPitch = ((pitchMap.Score.MaxTilt) - (pitchMap.Score.MinTilt));
            double meanRoll = ((rollMap.Score.MaxTilt) + (rollMap.Score.MinTilt)) * 0.5;
            double diffRoll = ((rollMap.Score.MaxTilt) - (rollMap.Score.MinTilt));
            double diff = Math.Max(diffPitch, diffRoll);

            // Each bound is clamped to ±90 degrees. For example, a pitch mean of 70 with a width
            // of 60 would reach 100 and is cut to 90.
            TiltScore.PitchBandMinInDegrees = meanPitch - diff * 0.5;
            if (TiltScore.PitchBandMinInDegrees < -90.0)
            {
                TiltScore.PitchBandMinInDegrees = -90.0;
            }
            TiltScore.PitchBandMaxInDegrees = meanPitch + diff * 0.5;
            if (TiltScore.PitchBandMaxInDegrees > 90.0)
            {
                TiltScore.PitchBandMaxInDegrees = 90.0;
            }
            TiltScore.RollBandMinInDegrees = meanRoll - diff * 0.5;
            if (TiltScore.RollBandMinInDegrees < -90.0)
            {
                TiltScore.RollBandMinInDegrees = -90.0;
            }
            TiltScore.RollBandMaxInDegrees = meanRoll + diff * 0.5;
            if (TiltScore.RollBandMaxInDegrees > 90.0)
            {
                TiltScore.RollBandMaxInDegrees = 90.0;
            }
        }

        /// <summary>
        /// Replaces the samples, then rebuilds RawPoints and RawHpr, one entry each per sample.
        /// count only sets list capacities; the loop runs over every sample in samples.
        /// </summary>
        public void AddRawData(List<CalSample> samples, int count)
        {
            RawData.Clear();
            RawData.Capacity = count;
            RawData = new List<CalSample>(samples);
            RawHpr.Clear();
            RawHpr.Capacity = count;
            RawPoints.Clear();
            RawPoints.Capacity = count;
            int n = RawData.Count;
            for (int m = 0; m < n; m++)
            {
                CalPoint pointM = samples[m].M;
                CalPoint pointA = samples[m].A;
                Hpr hpr = new Hpr();
                // Raw HPR uses the uncorrected magnetometer vector together with the current
                // alignment and system orientation, so alignment or orientation set later does not
                // change RawHpr until this method or ComputeAll runs again.
                CompassG2Math.ComputeHPR_withTilt(pointA.X, pointA.Y, pointA.Z,
                                                  pointM.X, pointM.Y, pointM.Z,
                                                  CompSetup.AlignmentMatrix,
                                                  (byte)CompSetup.SystemOrientation,
                                                  ref hpr.HeadingDeg, ref hpr.PitchDeg, ref hpr.RollDeg, ref hpr.TiltDeg);
                RawHpr.Add(hpr);
                RawPoints.Add(pointM);
            }
        }

        /// <summary>
        /// Entry 0 is 0.0, which BinRawData treats as no binning. autoCalTypes lists the fit types
        /// that Auto mode tries, in order, and MAX_25D_BIN_SIZE limits 2D and 2.5D fits during auto
        /// cell sizing; every entry in the table is at most 4.00.
        /// </summary>
        static double[] autoBinSizesInDegrees = { 0.00, 1.00, 1.50, 2.00, 3.00, 4.00 };
        static CalType[] autoCalTypes = { CalType.kCompassCal_Hard, CalType.kCompassCal_2D, CalType.kCompassCal_3D, CalType.kCompassCal_25D };
        readonly int AUTO_BINS_COUNT = autoBinSizesInDegrees.Length;
        readonly int AUTO_CAL_TYPES_COUNT = autoCalTypes.Length;
        private const double MAX_25D_BIN_SIZE = 4.1;

        /// <summary>
        /// Runs the full calibration on RawData. It fits on the raw points, optionally refines on
        /// binned points using the best pass's coefficients, installs the winner as MasterPass, and
        /// rebuilds the statistics, corrected HPR, coverage, check and error line. A lower
        /// PassScore is better throughout.
        /// </summary>
        public void ComputeAll(CalType calType, double nominalCellSizeDeg, bool useMatrixPointTransformation)
        {
            DateTime startTime = DateTime.Now;

            // Passing false keeps RawData and CompSetup while clearing the passes, messages and
            // earlier results.
            ClearAll(false);
            MasterCalSetup = new CalSetup();
            MasterCalSetup.CalType = calType;
            MasterCalSetup.NominalCellSizeDeg = nominalCellSizeDeg;
            MasterCalSetup.UseMatrixPointTransformation = useMatrixPointTransformation;

            if (CompCheck == null)
            {
                CompCheck = new CompassCheck();
            }

            // RawPoints and RawHpr are rebuilt from RawData here, so data loaded straight into
            // RawData (for example by LoadRawMagAccDataFromFile) is picked up.
            RawPoints = new List<CalPoint>();
            RawHpr = new List<Hpr>();
            {
                int n = RawData.Count;
                for (int m = 0; m < n; m++)
                {
                    CalSample sample = RawData[m];
                    RawPoints.Add(sample.M);

                    Hpr hpr = new Hpr();
                    CompassG2Math.ComputeHPR_withTilt(sample.A.X, sample.A.Y, sample.A.Z,
                                                      sample.M.X, sample.M.Y, sample.M.Z,
                                                      CompSetup.AlignmentMatrix,
                                                      (byte)CompSetup.SystemOrientation,
                                                      ref hpr.HeadingDeg, ref hpr.PitchDeg, ref hpr.RollDeg, ref hpr.TiltDeg);
                    RawHpr.Add(hpr);
                }
            }

            CalPass bestPass = null;

            ExpectedNumberOfPasses = 1;
            int calCount = 1;
            int binSizeCount = 1;
            int advancedCalPasses = 0;
            // Example: Auto with a cell size of -1 gives 1 + 6 = 7 bin sizes and 4 cal types, so
            // 4*7 + 1 = 29; the 2.5D/Auto extra adds 7 more for 36. A cell size of 2 with 3D gives
            // 1*2 + 0 = 2.
            if (Math.Abs(MasterCalSetup.NominalCellSizeDeg) > 0.001)
            {
                if (MasterCalSetup.NominalCellSizeDeg >= 0)
                {
                    binSizeCount++;
                }
                else
                {
                    binSizeCount += AUTO_BINS_COUNT;
                }
            }

            if (MasterCalSetup.CalType == CalType.kCompassCal_Auto)
            {
                advancedCalPasses = 1;
                calCount = AUTO_CAL_TYPES_COUNT;
            }
            ExpectedNumberOfPasses = (calCount * binSizeCount) + advancedCalPasses;
            if (MasterCalSetup.CalType == CalType.kCompassCal_Auto || MasterCalSetup.CalType == CalType.kCompassCal_25D)
            {
                ExpectedNumberOfPasses += binSizeCount;
            }
            // The first pass always fits on every raw point with the requested type; in Auto mode
            // this is the best of the four fit types.
            bestPass = ComputePass(null, 0.0, MasterCalSetup.CalType);
            if (MasterCalSetup.CalType == CalType.kCompassCal_Auto)
            {
                // In Auto mode a NoCal pass with zero offsets and unit scales also competes, so
                // the result is uncorrected data whenever no fit gives a lower score.
                CalPass rawPass = ComputePass(null, 0.0, CalType.kCompassCal_NoCal);
                if (rawPass.Statistics.PassScore < bestPass.Statistics.PassScore)
                {
                    bestPass = new CalPass(rawPass.Name,
                                           rawPass.Setup,
                                           rawPass.InputData,
                                           rawPass.Coefs,
                                           rawPass.CorrectedDataNoBins,
                                           rawPass.CorrectedData,
                                           rawPass.Statistics);
                }
            }

            // With a nonzero cell size, the raw points are binned using the best pass's
            // coefficients and fitted again, and the new pass wins only if its score is lower. A
            // cell size below -0.5 takes the auto-cell branch in ComputePass.
            if (Math.Abs(MasterCalSetup.NominalCellSizeDeg) > 0.001)
            {
                CalPass zeroPass = ComputePass(bestPass, MasterCalSetup.NominalCellSizeDeg, MasterCalSetup.CalType);
                if (zeroPass.Statistics.PassScore < bestPass.Statistics.PassScore)
                {
                    bestPass = new CalPass(zeroPass.Name,
                                           zeroPass.Setup,
                                           zeroPass.InputData,
                                           zeroPass.Coefs,
                                           zeroPass.CorrectedDataNoBins,
                                           zeroPass.CorrectedData,
                                           zeroPass.Statistics);
                }
            }

            MasterPass.Name = bestPass.Name;
            MasterPass.Setup = MasterCalSetup;
            // MasterPass gets new coefficients built from the best pass's parts, plus the full
            // unbinned RawPoints as input. The corrected data and statistics below are therefore
            // computed over all samples, not over the bin means.
            MasterPass.Coefs = new CalCoefficients(bestPass.Coefs.HardIronOffsets,
                                                   bestPass.Coefs.SoftIronScales,
                                                   bestPass.Coefs.RotationMatrix,
                                                   bestPass.Coefs.RsSoftIronMatrix3X3);
            MasterPass.InputData = new List<CalPoint>(RawPoints);
            MasterPass.Statistics = bestPass.Statistics;
            ComputeCorrectedData(MasterPass);
            // The best pass's points per cell are carried over so that the score string and the
            // saved PPC describe the data the winning fit was made from.
            ComputeStatistics(MasterPass, bestPass.Statistics.AvgPointsPerCell);
            ComputeCorrectedHpr(MasterPass.Coefs);
            RunCoverageAnalyzer();

            // The check is pointed at this object before RecomputeAll, so it is evaluated against
            // the new MasterPass coefficients.
            if (CompCheck != null)
            {
                CompCheck.CompassCalibrationForCheck = this;
            }
            if (CompCheck != null)
            {
                CompCheck.RecomputeAll();
            }

            ComputeMagneticErrorLine();
            DateTime finishTime = DateTime.Now;
            // Duration() gives the absolute length, so a clock change during the run cannot make
            // the duration negative.
            CalibrationDuration = (finishTime - startTime).Duration();
            MasterPass.Statistics.RunTimeMs = (int)((finishTime - startTime).TotalMilliseconds);
        }

        public CalPass GetMasterPass()
        {
            return MasterPass;
        }

        /// <summary>
        /// Returns MasterPass when no pass has been computed yet, for example right after ClearAll
        /// or after loading a .ccal file.
        /// </summary>
        public CalPass GetLastPass()
        {
            if (Passes.Count > 0)
            {
                return Passes.Last();
            }
            return MasterPass;
        }

        /// <summary>
        /// Returns "ZERO" for NoCal; any value not listed gives an empty string.
        /// </summary>
        public static string CalTypeName(CalType calType)
        {
            switch (calType)
            {
                case CalType.kCompassCal_Auto:
                    return "Auto";
                case CalType.kCompassCal_Hard:
                    return "Hard";
                case CalType.kCompassCal_2D:
                    return "2D";
                case CalType.kCompassCal_3D:
                    return "3D";
                case CalType.kCompassCal_25D:
                    return "2.5D";
                case CalType.kCompassCal_NoCal:
                    return "ZERO";
            }
            return "";
        }

        /// <summary>
        /// Copies the first np points into the three coordinate arrays. np must not exceed
        /// inputData.Count or the length of the arrays.
        /// </summary>
        public static void COPY_MPOINTS_TO_M_ARRAYS(ref double[] mx, ref double[] my, ref double[] mz, int np, List<CalPoint> inputData)
        {
            for (int n = 0; n < np; n++)
            {
                CalPoint sourceMPoint = new CalPoint(inputData[n].X,
                                                     inputData[n].Y,
                                                     inputData[n].Z);
                mx[n] = sourceMPoint.X;
                my[n] = sourceMPoint.Y;
                mz[n] = sourceMPoint.Z;
            }
        }

        /// <summary>
        /// Fits one pass, or picks the best of several. sourceDataPass null means fitting on every
        /// raw point; otherwise the raw points are binned using that pass's coefficients. The Auto
        /// type and a cell size below -0.5 recurse into this method and return the lowest-scoring
        /// inner pass. Any other call fits once, scores the fit, appends a snapshot to Passes and
        /// returns it.
        /// </summary>
        public CalPass ComputePass(CalPass sourceDataPass, double nominalCellSizeInDegrres, CalType calTypeIn)
        {
            DateTime startTime = DateTime.Now;

            string sourceName = "Raw";
            if (sourceDataPass != null)
            {
                sourceName = sourceDataPass.Name;
            }

            // Each of the four fit types runs with the same source and cell size. A later pass
            // replaces the current best only when its score is strictly lower, so ties keep the
            // earlier type.
            if (calTypeIn == CalType.kCompassCal_Auto)
            {
                string line = "Compute: " + sourceName + " => (cal =" + CalTypeName(calTypeIn) + ", bins =" + nominalCellSizeInDegrres + "°)";
                Messages.Add(line);
                CalPass bestPass = null;
                for (int k = 0; k < AUTO_CAL_TYPES_COUNT; k++)
                {
                    CalType ct = autoCalTypes[k];
                    CalPass pass = ComputePass(sourceDataPass, nominalCellSizeInDegrres, ct);
                    if (bestPass == null)
                    {
                        bestPass = new CalPass(pass.Name,
                                               pass.Setup,
                                               pass.InputData,
                                               pass.Coefs,
                                               pass.CorrectedDataNoBins,
                                               pass.CorrectedData,
                                               pass.Statistics);
                    }
                    else if (pass.Statistics.PassScore < bestPass.Statistics.PassScore)
                    {
                        bestPass = new CalPass(pass.Name,
                                               pass.Setup,
                                               pass.InputData,
                                               pass.Coefs,
                                               pass.CorrectedDataNoBins,
                                               pass.CorrectedData,
                                               pass.Statistics);
                    }
                }
                if (bestPass != null)
                {
                    Messages.Add("Auto-Mode(" + (DateTime.Now - startTime).TotalMilliseconds + "ms): " + bestPass.Name + "(better stdev)");
                }
                return bestPass;
            }

            // The cell size is replaced by each entry of the auto table in turn. Every entry is
            // fitted and the lowest score wins, starting with 0.0, which is unbinned.
            if (nominalCellSizeInDegrres < -0.5)
            {
                Messages.Add("AUTO cell size not yet supported!");
                nominalCellSizeInDegrres = 0.0;

                CalPass bestPass = ComputePass(sourceDataPass, autoBinSizesInDegrees[0], calTypeIn);
                for (int k = 1; k < AUTO_BINS_COUNT; k++)
                {
                    double binSize = autoBinSizesInDegrees[k];
                    // A 2D or 2.5D fit skips bin sizes above 4.1 degrees; other types try every
                    // entry.
                    if ((calTypeIn != CalType.kCompassCal_25D && calTypeIn != CalType.kCompassCal_2D) || binSize <= MAX_25D_BIN_SIZE)
                    {
                        CalPass pass = ComputePass(sourceDataPass, binSize, calTypeIn);
                        if (pass.Statistics.PassScore < bestPass.Statistics.PassScore)
                        {
                            bestPass = new CalPass(pass.Name,
                                                   pass.Setup,
                                                   pass.InputData,
                                                   pass.Coefs,
                                                   pass.CorrectedDataNoBins,
                                                   pass.CorrectedData,
                                                   pass.Statistics);
                        }
                    }
                }

                if (bestPass != null)
                {
                    Messages.Add("Auto-Cell(" + (DateTime.Now - startTime).TotalMilliseconds + "ms): " + bestPass.Name + "(better stdev)");
                }
                return bestPass;
            }

            // The count is taken before this pass is appended. The number in the name is therefore
            // the number of passes already stored, including any helper passes added during
            // earlier fits.
            int passCount = Passes.Count;
            CalPass pass1 = new CalPass();
            pass1.Setup.NominalCellSizeDeg = nominalCellSizeInDegrres;
            pass1.Setup.CalType = calTypeIn;
            // BinRawData replaces the list it is given; for a cell size near zero it returns a
            // copy of all raw points.
            if (sourceDataPass != null)
            {
                List<CalPoint> dataCellMean = sourceDataPass.InputData;
                BinRawData(sourceDataPass.Coefs, nominalCellSizeInDegrres, ref dataCellMean);
                pass1.InputData = new List<CalPoint>(dataCellMean);
            }
            else
            {
                pass1.InputData = new List<CalPoint>(RawPoints);
            }
            // Example: 1000 raw points binned into 250 cells gives 4.0, and the name becomes like
            // "Pass 3(3D,bins=250 x 2.00° x 4.0p)". Unbinned input gives 1.0.
            double avgPointsPerCell = (double)RawPoints.Count / (double)pass1.InputData.Count;
            pass1.Statistics.AvgPointsPerCell = avgPointsPerCell;
            pass1.Name = "Pass " + passCount + "(" + CalTypeName(calTypeIn) + ",bins=" + pass1.InputData.Count +
                          " x " + nominalCellSizeInDegrres.ToString("F2") + "° x " +
                          (avgPointsPerCell).ToString("F1") + "p)";
            Messages.Add("Compute: " + sourceName + " => " + pass1.Name);

            // Set up source data;
            int np = pass1.InputData.Count;
            double[] mx = new double[np];
            double[] my = new double[np];
            double[] mz = new double[np];
            COPY_MPOINTS_TO_M_ARRAYS(ref mx, ref my, ref mz, np, pass1.InputData);

            // Starting from reset coefficients means a fit type that sets no rotation (NoCal,
            // Hard) keeps whatever Reset leaves in place.
            pass1.Coefs.Reset();
            // With no points no fit is attempted; the pass gets zero offsets and unit scales, the
            // same as NoCal.
            if (calTypeIn == CalType.kCompassCal_NoCal || np == 0)
            {
                pass1.Coefs.HardIronOffsets.X = 0.0;
                pass1.Coefs.HardIronOffsets.Y = 0.0;
                pass1.Coefs.HardIronOffsets.Z = 0.0;
                pass1.Coefs.SoftIronScales.X = 1.0;
                pass1.Coefs.SoftIronScales.Y = 1.0;
                pass1.Coefs.SoftIronScales.Z = 1.0;
            }
            else if (calTypeIn == CalType.kCompassCal_2D)
            {
                double[,] destLine = new double[3, 2];
                double[,] destMatrix = new double[3, 3];
                double[] centerDataPoint = new double[3];

                EllipsoidMath.CompassFlatCal.Ellipsoid2DFit(mx, my, mz, np, centerDataPoint, ref destLine, ref destMatrix, false);

                pass1.Coefs.HardIronOffsets.X = destLine[0, 0];
                pass1.Coefs.HardIronOffsets.Y = destLine[1, 0];
                pass1.Coefs.HardIronOffsets.Z = destLine[2, 0];

                pass1.Coefs.SoftIronScales.X = destLine[0, 1];
                pass1.Coefs.SoftIronScales.Y = destLine[1, 1];
                pass1.Coefs.SoftIronScales.Z = destLine[2, 1];

                // A NaN Y scale from the 2D fit is replaced by 1.0 so that the soft-iron check
                // below does not reject the pass for it.
                if (Double.IsNaN(pass1.Coefs.SoftIronScales.Y))
                {
                    pass1.Coefs.SoftIronScales.Y = 1.0;
                }

                pass1.Coefs.RotationMatrix = new double[,] { { destMatrix[0, 0], destMatrix[0, 1], destMatrix[0, 2] }, { destMatrix[1, 0], destMatrix[1, 1], destMatrix[1, 2] }, { destMatrix[2, 0], destMatrix[2, 1], destMatrix[2, 2] } };
            }
            else if (calTypeIn == CalType.kCompassCal_25D)
            {
                double[,] destLine = new double[3, 2];
                double[,] destMatrix = new double[3, 3];
                double[] centerDataPoint = new double[3];

                // A hard-iron fit on the same data supplies the centre for the plane fit, and this
                // helper pass is also appended to Passes. Its centre is used only when its
                // 3-degree stdev is below 100%; otherwise the centre stays at the origin.
                CalPass hardPass = ComputePass(sourceDataPass, nominalCellSizeInDegrres, CalType.kCompassCal_Hard);
                if (hardPass.Statistics.StdevMagnitudePercentBins3 < 100.0)
                {
                    centerDataPoint[0] = -hardPass.Coefs.HardIronOffsets.X;
                    centerDataPoint[1] = -hardPass.Coefs.HardIronOffsets.Y;
                    centerDataPoint[2] = -hardPass.Coefs.HardIronOffsets.Z;
                }
                CalPoint centerOfProjectedPlaneInVectorSpace = new CalPoint()
                {
                    X = -centerDataPoint[0],
                    Y = -centerDataPoint[1],
                    Z = -centerDataPoint[2]
                };

                double planeRotationFactor = 0.0;
                double[,] rotationMatrix25D = new double[3, 3];
                // The plane fit works on mx, my and mz in place, so the ellipse fit that follows
                // sees the points after they have been rotated about the centre.
                CompassFlatCal.Fit2dPlaneAndRotateAroundCenter(ref mx, ref my, ref mz, np, centerDataPoint, ref planeRotationFactor, ref rotationMatrix25D);
                CompassFlatCal.FitEllipse2d(mx, my, np, centerDataPoint, rotationMatrix25D, ref destLine, ref destMatrix);

                CalPoint centerOfEllipseInVectorSpace = new CalPoint()
                {
                    X = destLine[0, 0],
                    Y = destLine[1, 0],
                    Z = destLine[2, 0]
                };

                pass1.Coefs.HardIronOffsets.X = destLine[0, 0];
                pass1.Coefs.HardIronOffsets.Y = destLine[1, 0];
                pass1.Coefs.HardIronOffsets.Z = destLine[2, 0];

                pass1.Coefs.SoftIronScales.X = destLine[0, 1];
                pass1.Coefs.SoftIronScales.Y = destLine[1, 1];
                pass1.Coefs.SoftIronScales.Z = destLine[2, 1];

                pass1.Coefs.RotationMatrix = new double[,] { { destMatrix[0, 0], destMatrix[0, 1], destMatrix[0, 2] }, { destMatrix[1, 0], destMatrix[1, 1], destMatrix[1, 2] }, { destMatrix[2, 0], destMatrix[2, 1], destMatrix[2, 2] } };

                // Logs how far the ellipse centre lies from the hard-iron centre. Both are in
                // offset form, the negative of the data centre.
                Messages.Add("E2DF: center distance=" + (centerOfProjectedPlaneInVectorSpace - centerOfEllipseInVectorSpace).Magnitude());
            }
            else if (calTypeIn == CalType.kCompassCal_3D)
            {
                double[,] line = new double[3, 2];
                double[,] destMatrix = new double[3, 3];

                // Full ellipsoid fit: offsets and scales per axis, plus the ellipsoid's rotation.
                CompassFlatCal.EllipsoidFit(EllipsoidFitType.kEllipsoidFit_Ellipsoid, mx, my, mz, np, ref line, ref destMatrix);

                pass1.Coefs.HardIronOffsets.X = line[0, 0];
                pass1.Coefs.HardIronOffsets.Y = line[1, 0];
                pass1.Coefs.HardIronOffsets.Z = line[2, 0];

                pass1.Coefs.SoftIronScales.X = line[0, 1];
                pass1.Coefs.SoftIronScales.Y = line[1, 1];
                pass1.Coefs.SoftIronScales.Z = line[2, 1];

                pass1.Coefs.RotationMatrix = new double[,] { { destMatrix[0, 0], destMatrix[0, 1], destMatrix[0, 2] }, { destMatrix[1, 0], destMatrix[1, 1], destMatrix[1, 2] }, { destMatrix[2, 0], destMatrix[2, 1], destMatrix[2, 2] } };
            }
            else //if (calTypeIn == kCompassCal_Hard) or anything not handled.
            {
                // Hard-iron fit; the per-axis scales come from the same routine and no rotation is
                // set.
                double[,] line = new double[3, 2];
                CompassG2Math.Compute_Hard_Iron_Calibration_Coeffs_V2(mx, my, mz, np, ref line);

                pass1.Coefs.HardIronOffsets.X = line[0, 0];
                pass1.Coefs.HardIronOffsets.Y = line[1, 0];
                pass1.Coefs.HardIronOffsets.Z = line[2, 0];

                pass1.Coefs.SoftIronScales.X = line[0, 1];
                pass1.Coefs.SoftIronScales.Y = line[1, 1];
                pass1.Coefs.SoftIronScales.Z = line[2, 1];
            }

            // The RS matrix is derived from the fitted scales and rotation before scoring. That
            // keeps each stored pass complete, so it can be installed as MasterPass without
            // another step.
            CalCoefficients coefsWithRsMatrix = new CalCoefficients(pass1.Coefs.HardIronOffsets,
                                                                    pass1.Coefs.SoftIronScales,
                                                                    pass1.Coefs.RotationMatrix,
                                                                    pass1.Coefs.RsSoftIronMatrix3X3);
            ComputeRsCoefficients(ref coefsWithRsMatrix);
            pass1.Coefs = new CalCoefficients(coefsWithRsMatrix.HardIronOffsets,
                coefsWithRsMatrix.SoftIronScales,
                coefsWithRsMatrix.RotationMatrix,
                coefsWithRsMatrix.RsSoftIronMatrix3X3);

            // The product of the three scales must lie between 0.5 and 3.0. For example
            // 1.1*0.9*1.2 = 1.188 passes, while 0.5*0.8*1.0 = 0.4 fails; a NaN scale also fails.
            double softIronArea = pass1.Coefs.SoftIronScales.X * pass1.Coefs.SoftIronScales.Y * pass1.Coefs.SoftIronScales.Z;
            if (Double.IsNaN(pass1.Coefs.SoftIronScales.X) ||
                Double.IsNaN(pass1.Coefs.SoftIronScales.Y) ||
                Double.IsNaN(pass1.Coefs.SoftIronScales.Z) ||
                Double.IsNaN(softIronArea) ||
                softIronArea < 0.5 ||
                softIronArea > 3.0)
            {
                //NaN is the same value as the maximum score for a valid pass, so need a special case.
                pass1.Coefs.Reset();
                // A rejected fit falls back to reset coefficients, but all stdevs and the score
                // are forced to 1000. It still appears in Passes, yet loses to any fit that scores
                // normally.
                ComputeCorrectedData(pass1);
                ComputeStatistics(pass1, 1.0);
                pass1.Statistics.StdevMagnitudePercentBins0 = 1000.0;
                pass1.Statistics.StdevMagnitudePercentBins3 = 1000.0;
                pass1.Statistics.StdevMagnitudePercentBins6 = 1000.0;
                pass1.Statistics.StdevMagnitudePercentBins10 = 1000.0;
                pass1.Statistics.PassScore = 1000.0;
            }
            else
            {
                ComputeCorrectedData(pass1);
                ComputeStatistics(pass1, avgPointsPerCell);
            }

            pass1.Statistics.RunTimeMs = (int)((DateTime.Now - startTime).TotalMilliseconds);
            Messages.Add("Stats(" + pass1.Statistics.RunTimeMs + "ms): meanMag=" + pass1.Statistics.MeanMagnitude.ToString("F2") + ", " + pass1.Statistics.ScoreString);

            // The snapshot in Passes is a new CalPass built from this pass's parts, while the
            // caller gets pass1 itself.
            Passes.Add(new CalPass(pass1.Name,
                                   pass1.Setup,
                                   pass1.InputData,
                                   pass1.Coefs,
                                   pass1.CorrectedDataNoBins,
                                   pass1.CorrectedData,
                                   pass1.Statistics));

            return pass1;
        }

        /// <summary>
        /// Shifts each point by the offset, drops Z, and rescales the horizontal part to the 3D
        /// length. Example: (3, 0, 4) with no offset becomes (3, 0, 0) scaled by 5/3, giving (5, 0,
        /// 0). The arrays are overwritten in place.
        /// </summary>
        public void ProjectPointsHorizontal(ref double[] mx, ref double[] my, ref double[] mz, int np, CalPoint hardIronOffset)
        {
            for (int m = 0; m < np; m++)
            {
                CalPoint point = new CalPoint
                    {
                        X = mx[m],
                        Y = my[m],
                        Z = mz[m],
                    } + hardIronOffset;
                CalPoint horizontalPoint = point;
                horizontalPoint.Z = 0;
                double horizontalMagnitude = horizontalPoint.Magnitude();
                double inputMagnitude = point.Magnitude();
                horizontalPoint *= inputMagnitude / horizontalMagnitude;
                mx[m] = horizontalPoint.X;
                my[m] = horizontalPoint.Y;
                mz[m] = horizontalPoint.Z;
            }
        }

        /// <summary>
        /// Appends corrected points to two lists. CorrectedData comes from the pass's own input,
        /// which may be bin means; CorrectedDataNoBins comes from every raw point. Nothing is
        /// cleared here, so the pass's lists must start empty.
        /// </summary>
        public void ComputeCorrectedData(CalPass pass)
        {
            {
                int n = pass.InputData.Count;
                CalCoefficients coefs = pass.Coefs;
                for (int m = 0; m < n; m++)
                {
                    CalPoint rawPoint = pass.InputData[m];
                    CalPoint correctedPoint = new CalPoint().CorrectRawPoint(rawPoint, coefs);
                    pass.CorrectedData.Add(correctedPoint);
                }
            }

            {
                int n = RawPoints.Count;
                for (int m = 0; m < n; m++)
                {
                    CalPoint rawPoint = RawPoints[m];
                    CalPoint correctedPoint = new CalPoint().CorrectRawPoint(rawPoint, pass.Coefs);
                    pass.CorrectedDataNoBins.Add(correctedPoint);
                }
            }
        }

        /// <summary>
        /// Writes one value into all four binned stdev fields.
        /// </summary>
        public static void ASSIGN_ALL_STDEVS(CalStatistics calStats, double val)
        {
            calStats.StdevMagnitudePercentBins0 = val;
            calStats.StdevMagnitudePercentBins3 = val;
            calStats.StdevMagnitudePercentBins6 = val;
            calStats.StdevMagnitudePercentBins10 = val;
        }

        /// <summary>
        /// Scores a pass from the spread of corrected magnitudes at bin widths 0, 3, 6 and 10
        /// degrees, measured on the unbinned corrected points. Large mean magnitudes are penalised.
        /// The results are stored in pass.Statistics, along with points per cell and an error in
        /// degrees derived from the 6-degree stdev.
        /// </summary>
        public void ComputeStatistics(CalPass pass, double avgPointsPerCell)
        {
            ASSIGN_ALL_STDEVS(pass.Statistics, 0.0);

            CalStatistics calStats = pass.Statistics;
            calStats.SampleCount = RawData.Count;

            // This runs over the pass's input-side corrected data. The four stdev fields it fills
            // are then replaced one by one by the binned values computed below.
            double stdevPercent = calStats.ComputeMeanAndStdevPercent(pass.CorrectedData);
            ASSIGN_ALL_STDEVS(pass.Statistics, stdevPercent);

            calStats.StdevMagnitudePercentBins0 = calStats.ComputeBinnedStdevPercent(pass.CorrectedDataNoBins, 0.0);
            calStats.StdevMagnitudePercentBins3 = calStats.ComputeBinnedStdevPercent(pass.CorrectedDataNoBins, 3.0);
            calStats.StdevMagnitudePercentBins6 = calStats.ComputeBinnedStdevPercent(pass.CorrectedDataNoBins, 6.0);
            calStats.StdevMagnitudePercentBins10 = calStats.ComputeBinnedStdevPercent(pass.CorrectedDataNoBins, 10.0);

            // Above 15000 all four stdevs become 500, which replaces the 1000 set above 65536. The
            // linear term below is then added on top.
            if (calStats.MeanMagnitude > 65536.0)
            {
                ASSIGN_ALL_STDEVS(pass.Statistics, 1000.0);
            }

            if (calStats.MeanMagnitude > 15000.0)
            {
                ASSIGN_ALL_STDEVS(pass.Statistics, 500.0);
            }

            // Example: a mean magnitude of 12000 adds (12000 - 10000) / 5000 = 0.4 percentage
            // points to each stdev; 20000 gives 500 + 2 = 502.
            if (calStats.MeanMagnitude > 10000.0)
            {
                double adj = (calStats.MeanMagnitude - 10000.0) / 5000.0;
                calStats.StdevMagnitudePercentBins0 += adj;
                calStats.StdevMagnitudePercentBins3 += adj;
                calStats.StdevMagnitudePercentBins6 += adj;
                calStats.StdevMagnitudePercentBins10 += adj;
            }

            // Only the recorded and displayed points per cell are floored at 1; the score does not
            // depend on it.
            if (avgPointsPerCell < 1.0)
            {
                avgPointsPerCell = 1.0;
            }

            // The weights add up to 1.0. Example: stdevs of 1, 2, 2 and 3 percent give 0.15 + 0.70
            // + 0.60 + 0.60 = 2.05.
            double sc = 0.0;
            sc += 0.15 * calStats.StdevMagnitudePercentBins0;
            sc += 0.35 * calStats.StdevMagnitudePercentBins3;
            sc += 0.30 * calStats.StdevMagnitudePercentBins6;
            sc += 0.20 * calStats.StdevMagnitudePercentBins10;

            calStats.PassScore = sc;
            calStats.ScoreString = "std(0,3,6,10)=" + calStats.StdevMagnitudePercentBins0.ToString("F3") + "," +
                                    calStats.StdevMagnitudePercentBins3.ToString("F3") + "," +
                                    calStats.StdevMagnitudePercentBins6.ToString("F3") + "," +
                                    calStats.StdevMagnitudePercentBins10.ToString("F3") +
                                    ", ppc=" + avgPointsPerCell.ToString("F1") + " score=" + sc.ToString("F3");
            calStats.AvgPointsPerCell = avgPointsPerCell;

            // A magnitude spread of p percent is turned into an angle with atan(p/100); 2% gives
            // about 1.15 degrees. ComputeMagneticErrorLine later replaces this value for
            // MasterPass.
            calStats.CalErrorInDegrees = (Math.Atan(calStats.StdevMagnitudePercentBins6 / 100.0)) * GlobalConstants.Rad2Deg;
        }

        /// <summary>
        /// Bins the pass's corrected points into cells of the given size and takes the mean of each
        /// cell. Each mean is then mapped back to raw sensor space with the pass's coefficients,
        /// and the result replaces the contents of rawCellPoints.
        /// </summary>
        public void BinData(CalPass pass, double nominalCellSizeInDegrees, ref List<CalPoint> rawCellPoints)
        {
            CalMap map = new CalMap(nominalCellSizeInDegrees);

            {
                List<CalPoint> dataPoints = pass.CorrectedData;
                int n = dataPoints.Count;
                for (int m = 0; m < n; m++)
                {
                    CalPoint point = dataPoints[m];
                    map.AddPoint(point);
                }
            }

            map.GetCellMeanPoints(rawCellPoints);
            CalCoefficients coefs = pass.Coefs;
            
            {
                int n = rawCellPoints.Count;
                for (int m = 0; m < n; m++)
                {
                    rawCellPoints[m] = new CalPoint().GetRawPointFromCorrectedPoint(rawCellPoints[m], coefs);
                }
            }
        }

        /// <summary>
        /// Same as BinData but starting from every raw point corrected with coefs. A cell size
        /// within 0.001 of zero returns a copy of RawPoints, unbinned.
        /// </summary>
        public void BinRawData(CalCoefficients coefs, double nominalCellSizeInDegrees, ref List<CalPoint> rawCellPoints)
        {
            if (Math.Abs(nominalCellSizeInDegrees) < 0.001)
            {
                rawCellPoints = new List<CalPoint>(RawPoints);
                return;
            }

            CalMap map = new CalMap(nominalCellSizeInDegrees);
            {
                int n = RawPoints.Count;
                for (int m = 0; m < n; m++)
                {
                    CalPoint rawPointIn = RawPoints[m];
                    CalPoint correctedPointIn = new CalPoint().CorrectRawPoint(rawPointIn, coefs);
                    map.AddPoint(correctedPointIn);
                }
            }

            map.GetCellMeanPoints(rawCellPoints);

            {
                int n = rawCellPoints.Count;
                for (int m = 0; m < n; m++)
                {
                    rawCellPoints[m] = new CalPoint().GetRawPointFromCorrectedPoint(rawCellPoints[m], coefs);
                }
            }
        }

        /// <summary>
        /// Corrects one magnetometer sample through MasterPass's hard-iron offsets and RS matrix,
        /// then derives heading, pitch, roll and tilt with the current alignment. The RS matrix
        /// must already be computed.
        /// </summary>
        public void ComputeCorrectedHpr(CalSample rawData, ref Hpr hpr)
        {
            CalPoint point = CorrectRawPoint_ThruRsMatrix(rawData.M, MasterPass.Coefs.HardIronOffsets, MasterPass.Coefs.RsSoftIronMatrix3X3);

            CompassG2Math.ComputeHPR_withTilt(rawData.A.X, rawData.A.Y, rawData.A.Z,
                                                    point.X, point.Y, point.Z,
                                                    CompSetup.AlignmentMatrix,
                                                    (byte)CompSetup.SystemOrientation,
                                                    ref hpr.HeadingDeg, ref hpr.PitchDeg, ref hpr.RollDeg, ref hpr.TiltDeg);
        }

        public void ComputeCorrectedHpr(CalSample rawData, ref Hpr hpr, out double magneticStrength)
        {
            CalPoint point = CorrectRawPoint_ThruRsMatrix(rawData.M, MasterPass.Coefs.HardIronOffsets, MasterPass.Coefs.RsSoftIronMatrix3X3);
            // Strength is the length of the corrected vector, in the same units as MeanMagnitude.
            magneticStrength = point.Magnitude();

            CompassG2Math.ComputeHPR_withTilt(rawData.A.X, rawData.A.Y, rawData.A.Z,
                                              point.X, point.Y, point.Z,
                                              CompSetup.AlignmentMatrix,
                                              (byte)CompSetup.SystemOrientation,
                                              ref hpr.HeadingDeg, ref hpr.PitchDeg, ref hpr.RollDeg, ref hpr.TiltDeg);
        }

        /// <summary>
        /// Appends one corrected HPR per RawData sample, using CalPoint.CorrectRawPoint with the
        /// given coefficients rather than the RS path. CorrectedHpr is not cleared here; callers
        /// clear it first, either directly or through ClearAll.
        /// </summary>
        public void ComputeCorrectedHpr(CalCoefficients coefs)
        {
            int n = RawData.Count;
            for (int m = 0; m < n; m++)
            {
                CalPoint rawPoint = RawData[m].M;
                CalPoint correctedPoint = new CalPoint().CorrectRawPoint(rawPoint, coefs);

                CalPoint acceleratorCorrectedPoint = RawData[m].A;

                Hpr hpr = new Hpr();
                CompassG2Math.ComputeHPR_withTilt(acceleratorCorrectedPoint.X, acceleratorCorrectedPoint.Y, acceleratorCorrectedPoint.Z,
                                                  correctedPoint.X, correctedPoint.Y, correctedPoint.Z,
                                                  CompSetup.AlignmentMatrix,
                                                  (byte)CompSetup.SystemOrientation,
                                                   ref hpr.HeadingDeg, ref hpr.PitchDeg, ref hpr.RollDeg, ref hpr.TiltDeg);
                CorrectedHpr.Add(hpr);
            }
        }

        /// <summary>
        /// Returns RS × (raw + offsets). Example: raw (100, -50, 20) with offsets (-10, 5, 0) and
        /// an identity RS gives (90, -45, 20). The nine RS values are read in row-major order.
        /// </summary>
        public CalPoint CorrectRawPoint_ThruRsMatrix(CalPoint rawPoint, CalPoint hardIronOffsets, double[] rsSoftIronMatrix3X3)
        {
            double[,] RSScale_Mtx = new double[3, 4];
            double[] dfRawMag = new double[3];
            double[] dfCorrectMag = new double[3];
            // The fourth column is the translation term of ApplyCalibrationRS. It is zero because
            // the offsets are already added to the raw vector.
            RSScale_Mtx[0, 3] = 0.0;
            RSScale_Mtx[1, 3] = 0.0;
            RSScale_Mtx[2, 3] = 0.0;

            //init transform matrix
            for (int nRow = 0; nRow < 3; nRow++)
            {
                for (int nCol = 0; nCol < 3; nCol++)
                {
                    RSScale_Mtx[nRow, nCol] = rsSoftIronMatrix3X3[nRow * 3 + nCol];
                }

            }
            dfRawMag[0] = rawPoint.X + hardIronOffsets.X;
            dfRawMag[1] = rawPoint.Y + hardIronOffsets.Y;
            dfRawMag[2] = rawPoint.Z + hardIronOffsets.Z;
            ApplyCalibrationRS(dfRawMag, RSScale_Mtx, ref dfCorrectMag);

            CalPoint rsCorrectedPoint = new CalPoint()
                {
                    X = dfCorrectMag[0],
                    Y = dfCorrectMag[1],
                    Z = dfCorrectMag[2]
                };

            return rsCorrectedPoint;
        }

        /// <summary>
        /// Applies a 3x4 affine matrix: each output row is that row's fourth-column value plus the
        /// dot product of the first three columns with rawData. correctedData must already hold at
        /// least three elements.
        /// </summary>
        public void ApplyCalibrationRS(double[] rawData, double[,] calMatrix, ref double[] correctedData)
        {
            for (int r = 0; r < 3; r++)
            {
                double res = calMatrix[r, 3];
                for (int c = 0; c < 3; c++)
                {
                    res += calMatrix[r, c] * rawData[c];
                }
                correctedData[r] = res;
            }
        }

        /// <summary>
        /// Clears passes, corrected HPR, messages and check results, and resets MasterCalSetup and
        /// MasterPass. With includingRawData it also resets CompSetup (alignment and orientation),
        /// the raw lists and the check points. Everything is skipped when Passes is null.
        /// </summary>
        public void ClearAll(bool includingRawData)
        {
            if (Passes != null)
            {
                Passes.Clear();
                CorrectedHpr.Clear();
                MasterCalSetup.Reset();
                CorrectedHpr.Clear();
                MasterPass.Reset();
                Messages.Clear();
                if (CompCheck != null)
                {
                    CompCheck.ResetResults();
                }
                if (includingRawData)
                {
                    CompSetup.Reset();
                    RawData.Clear();
                    RawPoints.Clear();
                    RawHpr.Clear();
                    if (CompCheck != null)
                    {
                        CompCheck.ResetPoints();
                    }
                }
            }
        }

        /// <summary>
        /// Fills the points strictly between two known indices by linear interpolation. The indices
        /// may run past 35, and mod 36 wraps them onto the ring. Example: known errors 1.0 at index
        /// 34 and 2.0 at index 38 (index 2) give a slope of 0.25, so indices 35, 0 and 1 get 1.25,
        /// 1.5 and 1.75.
        /// </summary>
        public void InterpolateCheckPoints(ref CheckPlotPolyLine pline, int goodIndex1, int goodIndex2)
        {
            CheckPlotPoint point1 = pline.CheckPlotPolyLineList[goodIndex1 % 36];
            CheckPlotPoint point2 = pline.CheckPlotPolyLineList[goodIndex2 % 36];
            double err1 = point1.ErrorInDegrees;
            double err2 = point2.ErrorInDegrees;
            double slopeE = (err2 - err1) / (goodIndex2 - goodIndex1);
            for (int n = goodIndex1 + 1; n < goodIndex2; n++)
            {
                pline.CheckPlotPolyLineList[n % 36].ErrorInDegrees = err1 + slopeE * (n - goodIndex1);
            }
        }

        /// <summary>
        /// Builds a 36-point heading error curve in 10-degree steps. Each sample's corrected
        /// magnitude deviation from the mean is binned by heading and pitch, the pitch bins are
        /// averaged with weights, gaps are interpolated round the circle, and the largest absolute
        /// error becomes MasterPass's CalErrorInDegrees.
        /// </summary>
        public void ComputeMagneticErrorLine()
        {
            List<Hpr> hprs = CorrectedHpr;

            List<List<ErrorCell>> errorMap = new List<List<ErrorCell>>();
            for (int headDeg = 0; headDeg < 36; headDeg++)
            {
                errorMap.Add(new List<ErrorCell>());
            }
            foreach (var line in errorMap)
            {
                for (int pitchRoll = 0; pitchRoll < 8; pitchRoll++)
                {
                    line.Add(new ErrorCell());
                }
            }

            // The error per sample is its percent deviation from the mean magnitude; for example,
            // 51000 against a mean of 50000 gives +2%.
            double meanMag = MasterPass.Statistics.MeanMagnitude;
            int hprCount = CorrectedHpr.Count;
            for (int m = 0; m < hprCount; m++)
            {
                CalSample sample = RawData[m];
                CalPoint point = CorrectRawPoint_ThruRsMatrix(sample.M, MasterPass.Coefs.HardIronOffsets, MasterPass.Coefs.RsSoftIronMatrix3X3);
                double magnitude = point.Magnitude();
                double errorParam = ((magnitude - meanMag) / meanMag) * 100.0;
                if (!double.IsNaN(hprs[m].HeadingDeg)) 
                {
                    // Headings are truncated to whole degrees and wrapped into 0..359, so 365.2
                    // falls in bucket 0 and -5.5 becomes -5 + 360 = 355, which is bucket 35.
                    int head = (int)(hprs[m].HeadingDeg); 
                    if (head < 0) head += 360;
                    if (head >= 360) head -= 360;
                    int bucketHead = head / 10;

                    int pitch = (int)(hprs[m].PitchDeg);
                    int roll = (int)(hprs[m].RollDeg);
                    // Integer division truncates toward zero, so pitch bucket 0 covers -4..4
                    // degrees, bucket -1 covers -9..-5 and bucket 3 covers 15..19. Only pitch
                    // -24..19 with roll in the same range is kept; roll filters samples but does
                    // not choose the cell.
                    int bucketPitch = pitch / 5;
                    int bucketRoll = roll / 5;
                    if (bucketPitch >= -4 && bucketPitch <= 3 && bucketRoll >= -4 && bucketRoll <= 3)
                    {
                        errorMap[bucketHead][bucketPitch + 4].AddError(errorParam, 1);
                    }
                }
            }

            //create check plot for heading error line segments
            CheckPlotPolyLine errLine = MagneticErrorCheckLine;
            errLine.CheckPlotPolyLineList.Clear();
            for (int headDeg = 0; headDeg < 36; headDeg++)
            {
                errLine.CheckPlotPolyLineList.Add(new CheckPlotPoint());
            }

            double maxErrAbsInDegs = 0;
            for (int headDeg = 0; headDeg < 36; headDeg++)
            {
                //weighted avg for headings at this orientation
                ErrorCell coarseOrientationError = new ErrorCell() { ErrorSum = 0.0, Count = 0 };
                // Pitch cells near level count up to twice as much as the outer cells; empty cells
                // are left out of the average.
                int[] weights = { 2, 3, 4, 4, 4, 4, 3, 2 };
                for (int pitchRoll = 0; pitchRoll < 8; pitchRoll++)
                {
                    ErrorCell fineOrientationError = errorMap[headDeg][pitchRoll];
                    if (fineOrientationError.Count == 0)
                        continue;
                    double avgErrorAtFinerOrientation = fineOrientationError.Average();
                    coarseOrientationError.AddError(avgErrorAtFinerOrientation, weights[pitchRoll]);
                }
                CheckPlotPoint point = errLine.CheckPlotPolyLineList[headDeg];
                point.HeadingInDegrees = headDeg * 10;
                // A heading with no usable samples is marked NaN, so the interpolation pass below
                // can fill it.
                if (coarseOrientationError.Count == 0)
                {
                    point.ErrorInDegrees = Double.NaN;
                    continue;
                }
                // The weighted percent error is converted to degrees with atan(p/100); for example
                // 1% is about 0.57 degrees.
                point.ErrorInDegrees = (Math.Atan(coarseOrientationError.Average() / 100.0)) * GlobalConstants.Rad2Deg;
                double absErr = point.ErrorInDegrees;
                if (absErr < 0)
                {
                    absErr = -absErr;
                }
                if (absErr > maxErrAbsInDegs)
                {
                    maxErrAbsInDegs = absErr;
                }
            }

            //find bad model
            int lastGoodI = -1;
            // Walking the ring twice (72 steps) lets the gap between the last and the first known
            // heading be filled across 360/0. dataCount counts only points that were known in the
            // first lap, per 60-degree sector.
            int[] dataCount = new int[6];
            for (int n = 0; n < 72; n++)
            {
                CheckPlotPoint p = errLine.CheckPlotPolyLineList[n % 36];
                if (Double.IsNaN(p.ErrorInDegrees))
                {
                    continue;
                }
                int bucket = (int)p.HeadingInDegrees/ 60;
                if (bucket < 0) bucket += 6;
                if (bucket > 5) bucket -= 6;
                if (n < 36)
                {
                    dataCount[bucket]++;
                }
                if (lastGoodI < 0)
                {
                    lastGoodI = n;
                    continue;
                }
                if (n - lastGoodI > 1)
                {
                    InterpolateCheckPoints(ref errLine, lastGoodI, n);
                }
                lastGoodI = n;
            }
            // A sector with one known point scores 1 and a sector with two or more scores 2, so
            // the total runs from 0 to 12.
            int buckets = 0;
            for (int n = 0; n < 6; n++)
            {
                if (dataCount[n] > 0)
                {
                    buckets++;
                    if (dataCount[n] > 1)
                    {
                        buckets++;
                    }
                }
            }


            // lastGoodI stays negative only when all 36 points are NaN, and buckets is 0 then. The
            // curve is cleared and the error set to NaN only in that case.
            if ((lastGoodI < 0) && (buckets < 5+4))
            {
                maxErrAbsInDegs = Double.NaN;
                errLine.CheckPlotPolyLineList.Clear();
            }
            // This replaces the atan value set by ComputeStatistics. The .ccal pass/fail line is
            // then judged on this heading error.
            MasterPass.Statistics.CalErrorInDegrees = maxErrAbsInDegs;
        }

        /// <summary>
        /// Compute RS coefficients
        /// </summary>
        public void ComputeRsCoefficients(ref CalCoefficients coefs)
        {
            // Builds RotationMatrixᵀ · diag(scales) · RotationMatrix and stores it row-major in
            // RsSoftIronMatrix3X3. r_Mtx is filled as the transpose of RotationMatrix. Example: an
            // identity rotation gives diag(sx, sy, sz), so with scales (1.1, 0.9, 1.0) the entries
            // are 1.1, 0, 0, 0, 0.9, 0, 0, 0, 1.0.
            Matrix Rs_Mtx = new Matrix(3, 3);
            Matrix r_Mtx = new Matrix(3, 3);

            Rs_Mtx[0, 0] = coefs.SoftIronScales.X;
            Rs_Mtx[1, 1] = coefs.SoftIronScales.Y;
            Rs_Mtx[2, 2] = coefs.SoftIronScales.Z;

            r_Mtx[0, 0] = coefs.RotationMatrix[0, 0];
            r_Mtx[1, 0] = coefs.RotationMatrix[0, 1];
            r_Mtx[2, 0] = coefs.RotationMatrix[0, 2];

            r_Mtx[0, 1] = coefs.RotationMatrix[1, 0];
            r_Mtx[1, 1] = coefs.RotationMatrix[1, 1];
            r_Mtx[2, 1] = coefs.RotationMatrix[1, 2];

            r_Mtx[0, 2] = coefs.RotationMatrix[2, 0];
            r_Mtx[1, 2] = coefs.RotationMatrix[2, 1];
            r_Mtx[2, 2] = coefs.RotationMatrix[2, 2];

            // Because the scale matrix is diagonal, the product is symmetric, so entries [0,1] and
            // [1,0] (and the other mirrored pairs) are equal.
            Matrix Rsrsi = r_Mtx; //Transforming Soft Iron Matrix to Accel Body orientation
            Rsrsi = Rsrsi * Rs_Mtx;
            Rsrsi = Rsrsi * r_Mtx.Transpose();

            coefs.RsSoftIronMatrix3X3[0] = Rsrsi[0, 0];
            coefs.RsSoftIronMatrix3X3[1] = Rsrsi[0, 1];
            coefs.RsSoftIronMatrix3X3[2] = Rsrsi[0, 2];
            coefs.RsSoftIronMatrix3X3[3] = Rsrsi[1, 0];
            coefs.RsSoftIronMatrix3X3[4] = Rsrsi[1, 1];
            coefs.RsSoftIronMatrix3X3[5] = Rsrsi[1, 2];
            coefs.RsSoftIronMatrix3X3[6] = Rsrsi[2, 0];
            coefs.RsSoftIronMatrix3X3[7] = Rsrsi[2, 1];
            coefs.RsSoftIronMatrix3X3[8] = Rsrsi[2, 2];
        }

        /// <summary>
        /// The new values are copied into the existing alignment array instead of replacing it. The
        /// calibration coefficients are kept, because alignment only affects heading, pitch and
        /// roll; corrected HPR, coverage, the check and the error line are recomputed.
        /// </summary>
        public void ChangeAlignmentAndRecomputeResults(double[,] alignmentMatrix)
        {
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                {
                    CompSetup.AlignmentMatrix[r, c] = alignmentMatrix[r, c];
                }
            }

            // CorrectedHpr is cleared first because ComputeCorrectedHpr appends; without samples,
            // the HPR-based results are left as they were.
            if (RawData.Count > 0)
            {
                CorrectedHpr.Clear();
                ComputeCorrectedHpr(MasterPass.Coefs);
                RunCoverageAnalyzer();
            }

            // The check is recomputed even when there are no samples, since its own points are
            // evaluated through the new alignment.
            CompCheck.RecomputeAll();

            if (RawData.Count > 0)
            {
                ComputeMagneticErrorLine();
            }
        }
    }
}
