/*
 * Holds the display settings of one time-series chart: measurement name, visibility, line color,
 * row and axis limits. Serialize and the PropertyBag constructor save and load them through a
 * PropertyBag tagged with a format name and version. ResetChartsToDefaults supplies a starting
 * list of sixteen charts with rows 0 to 15. The static helpers style the LineSeries of a WPF chart
 * with a color: one colors every line alike, one sets only backgrounds, and one styles the first
 * and last lines as sample and running average.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.IO;
using System.Windows.Shapes;
using System.Linq;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Data;

namespace TalteVan.UI.Views.Files
{
    public class FilesViewTimeSeriesChartSettings : IPropertyBagSerializable
    {
        /// <summary>
        /// Serialize writes this first and the PropertyBag constructor checks it first; a bag is
        /// accepted only when both name and version equal these.
        /// </summary>
        public static readonly SerializationFormat SerializationFormat = new SerializationFormat("FT2.ChartSettings", 1, 2);

        private FilesViewTimeSeriesChartSettings()
        {
            ResetChartsToDefaults();
        }

        /// <summary>
        /// Called only from ResetChartsToDefaults; the color arrives already as text produced by
        /// Color.ToString().
        /// </summary>
        private FilesViewTimeSeriesChartSettings(
            string measurementName, bool showChart, string lineColorstring, int row,
            double minX, double maxX, double minY, double maxY)
        {
            MeasurementName = measurementName;
            ShowChart = showChart;
            LineColor= lineColorstring;
            Row = row;
            MinX = minX;
            MaxX = maxX;
            MinY = minY;
            MaxY = maxY;
        }

        /// <summary>
        /// A bag whose format name or version differs is rejected with an IOException before any
        /// value is read. Missing keys fall back to these defaults: an empty name, shown, black,
        /// row 0, and axis limits of 0 to 1 on both axes. These limits differ from the NaN limits
        /// set by ResetChartsToDefaults.
        /// </summary>
        public FilesViewTimeSeriesChartSettings(PropertyBag propertyBag)
        {
            var format = propertyBag.GetSerializable("SerializationFormat", pb => SerializationFormat.Deserialize(pb));
            if (format.Name != SerializationFormat.Name || format.Version != SerializationFormat.Version)
                throw new IOException("Unsupported chart settings format");

            MeasurementName = propertyBag.GetString("MeasurementName", "");
            ShowChart = propertyBag.GetBool("ShowChart", true);
            // Colors.Black.ToString() gives the same text form the defaults and Serialize use, so
            // a missing color is stored like any other.
            LineColor = propertyBag.GetString("LineColor", Colors.Black.ToString());
            Row = propertyBag.GetInt("Row", 0);

            MinX = propertyBag.GetDouble("MinX", 0);
            MaxX = propertyBag.GetDouble("MaxX", 1);
            MinY = propertyBag.GetDouble("MinY", 0);
            MaxY = propertyBag.GetDouble("MaxY", 1);
        }

        public string MeasurementName { get; set; }
        public bool ShowChart { get; set; }
        /// <summary>
        /// Stored as color text, e.g. #FF0000FF for blue, and written to the bag as a string.
        /// </summary>
        public string LineColor { get; set; }
        /// <summary>
        /// The defaults give each chart its list index as Row, 0 to 15.
        /// </summary>
        public int Row { get; set; }
        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }

        /// <summary>
        /// Writes the format first and then each property under the same keys the PropertyBag
        /// constructor reads, so Serialize followed by Deserialize restores all eight values.
        /// </summary>
        public PropertyBag Serialize()
        {
            var pb = new PropertyBag();

            pb.SetSerializable("SerializationFormat", SerializationFormat);
            pb.SetString("MeasurementName", MeasurementName);
            pb.SetBool("ShowChart", ShowChart);
            pb.SetString("LineColor", LineColor);
            pb.SetInt("Row", Row);
            pb.SetDouble("MinX", MinX);
            pb.SetDouble("MaxX", MaxX);
            pb.SetDouble("MinY", MinY);
            pb.SetDouble("MaxY", MaxY);

            return pb;
        }

        /// <summary>
        /// Static counterpart of Serialize; it hands the bag to the checking constructor, so an
        /// unsupported format throws here too.
        /// </summary>
        public static FilesViewTimeSeriesChartSettings Deserialize(PropertyBag propertyBag)
        {
            return new FilesViewTimeSeriesChartSettings(propertyBag);
        }

        /// <summary>
        /// Builds new instances on each call, so changing the returned settings doesn't affect a
        /// later reset. Names come from the localized strings and every chart starts shown. Some
        /// colors repeat: BlueViolet for rows 5 and 10, Red for rows 1 and 13, and Brown for rows 6
        /// and 14.
        /// </summary>
        public static List<FilesViewTimeSeriesChartSettings> ResetChartsToDefaults()
        {
            List<FilesViewTimeSeriesChartSettings> chartSettings = new List<FilesViewTimeSeriesChartSettings>
                {
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Area,     true, Colors.Blue.ToString(), 0, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Battery,  true, Colors.Red.ToString(), 1, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Samples,  true, Colors.Aqua.ToString(), 2, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Snr,      true, Colors.DarkMagenta.ToString(), 3, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Spikes,   true, Colors.Black.ToString(), 4, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Temperature,true, Colors.BlueViolet.ToString(), 5, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Tilt,        true, Colors.Brown.ToString(), 6, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_VelocityAngle,   true, Colors.DarkOrange.ToString(), 7, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_VelocityStandardError,   true, Colors.DarkGreen.ToString(), 8, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationTable_Width,   true, Colors.Lime.ToString(), 9, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationPointTemperaturesChart_Title,   true, Colors.BlueViolet.ToString(), 10, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationPointPressuresChart_Title,   true, Colors.DarkSeaGreen.ToString(), 11, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationPointSoundSpeedChart_Title,   true, Colors.Turquoise.ToString(), 12, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationPointVoltagesChart_Title,   true, Colors.Red.ToString(), 13, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationPointPitch_Title,   true, Colors.Brown.ToString(), 14, double.NaN, double.NaN, double.NaN, double.NaN),
                    new FilesViewTimeSeriesChartSettings(Localization.Lang.PC_OpenFile_FileTab_StationPointRoll_Title,   true, Colors.BurlyWood.ToString(), 15, double.NaN, double.NaN, double.NaN, double.NaN),
                };

            return chartSettings;
        }

        /// <summary>
        /// Builds one DataPoint style and one Polyline style of thickness 2 in the given color, and
        /// shares them across every LineSeries in the chart. OfType skips series of other kinds.
        /// The styles are replaced rather than merged, so any earlier DataPointStyle or
        /// PolylineStyle on those series is lost.
        /// </summary>
        public static void SetChartColor(Chart chart, Color color)
        {
            Style dataPointStyle = new Style(typeof(DataPoint));
            Setter setterDataPointBackground = new Setter(Control.BackgroundProperty, new SolidColorBrush(color));
            dataPointStyle.Setters.Add(setterDataPointBackground);

            Style polylineStyle = new Style(typeof(Polyline));
            Setter setterPolylineColor = new Setter(Polyline.StrokeProperty, new SolidColorBrush(color));
            Setter setterPolylineThickness = new Setter(Polyline.StrokeThicknessProperty, 2.0);
            polylineStyle.Setters.Add(setterPolylineColor);
            polylineStyle.Setters.Add(setterPolylineThickness);

            var lines = chart.Series.OfType<LineSeries>().AsEnumerable();

            foreach (var line in lines)
            {
                line.DataPointStyle = dataPointStyle;
                line.PolylineStyle = polylineStyle;

                line.Background = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Only each line's Background changes; a line styled by SetChartColor keeps its Polyline
        /// stroke in the old color.
        /// </summary>
        public static void SetLineColor(Chart chart, Color color)
        {
            var lines = chart.Series.OfType<LineSeries>().AsEnumerable();

            foreach (var line in lines)
            {
                line.Background = new SolidColorBrush(color);
            }
        }

        public static void SetSampleAndRunningAverageLineColors(Chart chart, Color color)
        {
            // Assumes the first and last items in chart.Series are the sample and running average. Not middle items such as area and shift

            var lines = chart.Series.OfType<LineSeries>().AsEnumerable();

            // sample style and setters
            Style sampleStyle = new Style(typeof(DataPoint));
            Setter sampleSetter1 = new Setter(Control.BackgroundProperty, new SolidColorBrush(color));
            // Opacity 0 makes the data point markers invisible, so only the polylines are seen.
            Setter sampleSetter2 = new Setter(UIElement.OpacityProperty, 0.0);
            sampleStyle.Setters.Add(sampleSetter1);
            sampleStyle.Setters.Add(sampleSetter2);

            // sample polyline style and setters
            Style samplePolylineStyle = new Style(typeof(Polyline));
            Setter samplePolylineSetter1 = new Setter(Polyline.StrokeProperty, new SolidColorBrush(color));
            // The sample line is drawn at thickness 3 and the running average at 0.5, six times
            // thinner.
            Setter samplePolylineSetter2 = new Setter(Polyline.StrokeThicknessProperty, 3.0);
            samplePolylineStyle.Setters.Add(samplePolylineSetter1);
            samplePolylineStyle.Setters.Add(samplePolylineSetter2);

            // running average style and setters
            Style taPolylineStyle = new Style(typeof(Polyline));
            Setter taPolylineSetter1 = new Setter(Polyline.StrokeProperty, new SolidColorBrush(color));
            Setter taPolylineSetter2 = new Setter(Polyline.StrokeThicknessProperty, 0.5);
            taPolylineStyle.Setters.Add(taPolylineSetter1);
            taPolylineStyle.Setters.Add(taPolylineSetter2);

            // First() throws InvalidOperationException when the chart has no LineSeries. With a
            // single LineSeries, First and Last are the same series, so the block below overwrites
            // it and it ends up with the thin 0.5 line.
            LineSeries lsSample = lines.First();
            lsSample.DataPointStyle = sampleStyle;
            lsSample.PolylineStyle = samplePolylineStyle;
            lsSample.Background = new SolidColorBrush(color);

            LineSeries lsTransit = lines.Last();
            // Both series share the hidden-marker style; only their polyline thickness differs.
            lsTransit.DataPointStyle = sampleStyle;
            lsTransit.PolylineStyle = taPolylineStyle;
            lsTransit.Background = new SolidColorBrush(color);
        }
    }
}
