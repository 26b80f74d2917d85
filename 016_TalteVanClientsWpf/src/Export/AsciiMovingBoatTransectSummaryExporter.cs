using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using System;
using System.IO;
using System.Text;
using System.Windows;
using TalteVan.Units;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// Writes one comma-separated file per transect, each a header line plus one 22-column row per
    /// non-null sample. Files are named after the given path, not written to it.
    /// </summary>
    public class AsciiMovingBoatTransectSummaryExporter
    {
        readonly MovingBoatDataSessionModel _dataSession;

        public AsciiMovingBoatTransectSummaryExporter(MovingBoatDataSessionModel dataSession)
        {
            _dataSession = dataSession;
        }

        public void ExportFile(string path)
        {
            // No session or no transects means no files at all, not even empty ones.
            if (_dataSession == null) return;

            int numberOfTransects = _dataSession.AdcpMeasurements.Count;

            if (numberOfTransects <= 0) return;

            for (int kk = 0; kk < numberOfTransects; kk++)
            {
                string extension = Path.GetExtension(path);
                string directoryName = Path.GetDirectoryName(path);
                // Both extensions are stripped, so "out\survey.sum.csv" gives the base name
                // "survey" while extension keeps only ".csv".
                string fileName = Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(path));
                string transectPath = string.Format("{0}\\{1}_T{2}{3}", directoryName, fileName, kk + 1, extension);

                // Numbers start at 1 and are padded to two digits only: index 0 gives
                // "survey_T01.csv", 9 gives "_T10", 99 gives "_T100". Names sort in transect order
                // only up to 99 files.
                if (kk + 1 < 10)
                {
                    transectPath = string.Format("{0}\\{1}_T0{2}{3}", directoryName, fileName, kk + 1, extension);
                }
                // A null transect gets no file, but numbering still follows the index, so later
                // files keep their numbers and a gap appears.
                if (_dataSession.AdcpMeasurements[kk] == null)
                {
                    continue;
                }

                int numberOfSamples = _dataSession.AdcpMeasurements[kk].DisplayData.Measurement.Samples.Count;

                StringBuilder sb = new StringBuilder();
                // The header is rebuilt for every file, and its column order must stay in step
                // with the appends below.
                sb.Append(AddHeaderString());

                //Go thru the samples and add results
                for (int dd = 0; dd < numberOfSamples; dd++)
                {
                    var samples = _dataSession.AdcpMeasurements[kk].DisplayData.Measurement.Samples;
                    var parameters = _dataSession.AdcpMeasurements[kk].DisplayData.Parameters;
                    //Get the current sample
                    MovingBoatSampleModel mbsm = samples[dd];

                    //Verify that the sample is not null
                    if (mbsm != null)
                    {
                        // A null sample writes no row. The first column comes from SampleNumber,
                        // so row position and station number can differ.
                        int station = mbsm.SampleNumber;
                        DateTime time = mbsm.RiverData.RiverMoving.SampleTime;

                        //Retrieve the frequency and format it to MHz
                        string frequency = Measurements.Frequency.ConvertToDisplayUnit(3000000).ToString() + Measurements.Frequency.DisplayUnit.Abbreviation;

                        //Retrieve the profile type
                        string profileType = mbsm.RiverData.RawDataSample.Adp.ProfileType.ToString();

                        //Load the depth value through Measurements class and format it to the proper unit, decimal format
                        var depth = Measurements.Depth.Format(parameters.Depth.GetTimeSeriesData(mbsm, 0));

                        //Retrieve the latitude and longitude as text
                        var latitude = parameters.LatitudeText.GetTextData(mbsm, false);
                        var longitude = parameters.LongitudeText.GetTextData(mbsm, false);

                        //Retrieve the heading, pitch, and roll. They only need to be formatted too
                        var heading = Measurements.Angle.Format(parameters.Heading.GetTimeSeriesData(mbsm, 0));
                        var pitch = Measurements.Angle.Format(parameters.Pitch.GetTimeSeriesData(mbsm, 0));
                        var roll = Measurements.Angle.Format(parameters.Roll.GetTimeSeriesData(mbsm, 0));

                        //Retrieve the depth from the BTrack, same as before
                        var btrackDepth = Measurements.Depth.Format(parameters.BottomTrackRange.GetTimeSeriesData(mbsm, 0));

                        //Retrieve the depth from the VBeam, same as before
                        var vbeamDepth = Measurements.Depth.Format(parameters.VerticalBeamRange.GetTimeSeriesData(mbsm, 0));

                        //Append all of the data into the file, according to headers
                        sb.Append(station.ToString() + ",");
                        sb.Append(time.ToString() + ",");
                        // Every row holds the same fixed frequency, not a reading from the sample,
                        // with the unit abbreviation joined directly to the number.
                        sb.Append(frequency + ",");
                        sb.Append(profileType + ",");
                        sb.Append(depth + ",");
                        sb.Append(latitude + ",");
                        sb.Append(longitude + ",");
                        sb.Append(heading + ",");
                        sb.Append(pitch + ",");
                        sb.Append(roll + ",");
                        sb.Append(btrackDepth + ",");
                        sb.Append(vbeamDepth + ",");

                        // One column per bottom-track beam, passing 0 to 3 as the series index to
                        // match the beam 1 to 4 headers.
                        for (int cc = 0; cc < 4; cc++)
                        {
                            //Retrieve the depth value from each beam
                            var btrackBeamDepth = Measurements.Depth.Format(parameters.BottomTrackBeamRange.GetTimeSeriesData(mbsm, cc));

                            sb.Append(btrackBeamDepth + ",");
                        }

                        var trackDist = Measurements.Distance.Format(parameters.TrackDistance.GetTimeSeriesData(mbsm, 0));
                        var dmg = Measurements.Distance.Format(parameters.Dmg.GetTimeSeriesData(mbsm, 0));
                        var meanSpeed = Measurements.WaterSpeed.Format(parameters.MeanSpeed.GetTimeSeriesData(mbsm, 0));
                        var boatSpeed = Measurements.WaterSpeed.Format(parameters.BoatSpeed.GetTimeSeriesData(mbsm, 0));
                        var meanDir = Measurements.Angle.Format(parameters.MeanDirection.GetTimeSeriesData(mbsm, 0));
                        var boatDir = Measurements.Angle.Format(parameters.BoatDirection.GetTimeSeriesData(mbsm, 0));

                        sb.Append(trackDist + ",");
                        sb.Append(dmg + ",");
                        sb.Append(meanSpeed + ",");
                        sb.Append(boatSpeed + ",");
                        sb.Append(meanDir + ",");
                        // The last column takes no comma, so rows have no trailing separator, like
                        // the header.
                        sb.Append(boatDir);

                        // Rows end with a bare line feed, not Environment.NewLine, matching the
                        // header.
                        sb.Append("\n");
                    }
                }

                // Overwrites any existing file, as UTF-8 without a byte order mark. A transect
                // with no samples still gets a header-only file.
                File.WriteAllText(transectPath, sb.ToString());
            }
        }

        /// <summary>
        /// This method builds the header line of the file.
        /// Each header carries its proper unit, like boat speed and depth are different
        /// </summary>
        private static string AddHeaderString()
        {
            // Builds the 22 column titles in exactly the order ExportFile appends values. Adding
            // or moving a column here needs the same change there.
            StringBuilder sb = new StringBuilder();

            sb.Append(Lang.Exports_Header_SampleNumber + ",");                                                  //Append the station header
            sb.Append(Lang.Exports_Header_DateTime + ",");                                                      //Append the date/time header
            sb.Append(Lang.Exports_Header_Frequency + " (" + Measurements.Frequency.DisplayUnit.Abbreviation + "),");        //Append the frequency header
            sb.Append(Lang.Exports_Header_ProfileType + ",");                                                   //Append the profile type header
            sb.Append(Lang.Exports_Header_Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");                //Append the depth header
            sb.Append(Lang.Parameters_Gps_Latitude + " (" + Measurements.GpsPosition.DisplayUnit.Abbreviation + "),");       //Append the latitude header
            sb.Append(Lang.Parameters_Gps_Longitude + " (" + Measurements.GpsPosition.DisplayUnit.Abbreviation + "),");      //Append the longitude header
            sb.Append(Lang.Exports_Header_Heading + " (" + Measurements.Angle.DisplayUnit.Abbreviation + "),");              //Append the heading header
            sb.Append(Lang.Exports_Header_Pitch + " (" + Measurements.Angle.DisplayUnit.Abbreviation + "),");                //Append the pitch header
            sb.Append(Lang.Exports_Header_Roll + " (" + Measurements.Angle.DisplayUnit.Abbreviation + "),");                 //Append the roll header
            sb.Append(Lang.Exports_Header_BottomTrackDepth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");      //Append the btrack depth header
            sb.Append(Lang.Exports_Header_VerticalBeamDepth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),");    //Append the vbeam depth header
            sb.Append(Lang.Exports_Header_BottomTrackBeam1Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),"); //Append the btrack depth beam 1 header
            sb.Append(Lang.Exports_Header_BottomTrackBeam2Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),"); //Append the btrack depth beam 2 header
            sb.Append(Lang.Exports_Header_BottomTrackBeam3Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),"); //Append the btrack depth beam 3 header
            sb.Append(Lang.Exports_Header_BottomTrackBeam4Depth + " (" + Measurements.Depth.DisplayUnit.Abbreviation + "),"); //Append the btrack depth beam 4 header
            sb.Append(Lang.Parameters_Summary_Track + " (" + Measurements.Distance.DisplayUnit.Abbreviation + "),");          //Append the track dist header
            sb.Append(Lang.Parameters_Summary_Dmg + " (" + Measurements.Distance.DisplayUnit.Abbreviation + "),");            //Append the dmg header
            sb.Append(Lang.Parameters_Summary_MeanSpeed + " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");     //Append the mean speed header
            sb.Append(Lang.Parameters_Summary_BoatSpeed + " (" + Measurements.WaterSpeed.DisplayUnit.Abbreviation + "),");     //Append the boat speed header
            sb.Append(Lang.Parameters_Summary_Direction + " (" + Measurements.Angle.DisplayUnit.Abbreviation + "),");           //Append the mean direction header
            sb.Append(Lang.Parameters_Summary_BoatDirection + " (" + Measurements.Angle.DisplayUnit.Abbreviation + ")");        //Append the boat direction header

            sb.Append("\n");

            return sb.ToString();
        }
    }
}
