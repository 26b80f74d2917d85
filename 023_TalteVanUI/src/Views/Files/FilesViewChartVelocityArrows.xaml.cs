/*
 * Builds a velocity summary chart from the view model's location-keyed velocity data. It draws one
 * narrow blue spike per point above a grey zero baseline, plus coloured arrows built from paired x
 * and y velocity components. MakeVelocityChartWithArrows does all the work. It reads
 * ViewModel.VelocityxVsLocation for the ranges, the bars and a marker series, then walks
 * VelocityXpointVsLocation and VelocityYpointVsLocation by shared index to add two series per
 * arrow. Each arrow vector is turned a quarter turn by Rotate, so its x component is plotted
 * upward and its y component sideways from its location on the x axis.
 */
using TalteVan.UI.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using System.Windows.Shapes;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewChartVelocityArrows : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartVelocityArrows()
        {
            // InitializeComponent loads the XAML that supplies VelocitySummaryChart and
            // VelocitySummaryChartYAxis; nothing is plotted until MakeVelocityChartWithArrows is
            // called.
            InitializeComponent();
        }


        /// <summary>
        /// Rebuilds the chart from the current ViewModel. When ViewModel or VelocityxVsLocation is
        /// null it returns at once and leaves any earlier series on the chart.
        /// </summary>
        public void MakeVelocityChartWithArrows()
        {
            if(this.ViewModel == null)
            {
                return;
            }

            if(this.ViewModel.VelocityxVsLocation == null)
            {
                return;
            }


            // Max and Min throw InvalidOperationException on an empty collection, so only null is
            // screened out above. These ranges set the bar width and the arrow head size.
            double XMax = this.ViewModel.VelocityxVsLocation.Max(x => x.Key);
            double XMin = this.ViewModel.VelocityxVsLocation.Min(x => x.Key);

            double YMax = this.ViewModel.VelocityxVsLocation.Max(x => x.Value);
            double YMin = this.ViewModel.VelocityxVsLocation.Min(x => x.Value);


            // The bar offset base is 0.5% of the x span, e.g. keys from 0 to 10 give BarSize 0.05.
            // If all keys are equal it is 0 and each bar collapses to a single vertical line.
            double BarSize = Math.Round((0.005 * (XMax - XMin)), 6);


            // The arrow head length is 5% of the value span, e.g. values from -2 to 2 give 0.2. A
            // flat series gives 0, which the clamp further down lifts.
            double ArrowSize = Math.Round(0.05 * (YMax - YMin), 6);



            // Clearing goes through each series' SeriesHost. When that host is this chart, the
            // first pass removes the bars, baseline, markers and arrows of an earlier call, Count
            // drops to zero and the loop ends.
            for (int i = 0; i < this.VelocitySummaryChart.Series.Count; i++)
            {
                this.VelocitySummaryChart.Series[i].SeriesHost.Series.Clear();
            }

            //Blue Bars
            Setter BarFormat = new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.Blue));
            // Bevel joins stop the sharp spike tips from stretching into long mitre points.
            Style plStyle = new Style(typeof(Polyline));
            Setter StrokeThickness = new Setter(Shape.StrokeThicknessProperty, 2.5);
            Setter StrokeLineJoin = new Setter(Shape.StrokeLineJoinProperty, PenLineJoin.Bevel);
            plStyle.Setters.Add(StrokeThickness);
            plStyle.Setters.Add(StrokeLineJoin);

            // RightToLeft mirrors a series horizontally for a reversed x axis. Every series below
            // gets the same value, so bars, baseline and arrows stay aligned.
            FlowDirection FlowDir = FlowDirection.LeftToRight;
            if (this.ViewModel.IsXAxisReversed)
            {
                FlowDir = FlowDirection.RightToLeft;
            }

            // A null Template hides the data point markers so only the line shows; the BarFormat
            // background added below gives the colour.
            LineSeries series1 = new LineSeries
            {
                DependentValuePath = "Value",
                IndependentValuePath = "Key",
                DataPointStyle = new Style
                {
                    TargetType = typeof(DataPoint),
                    Setters = { new Setter(Control.TemplateProperty, null) }
                },
                PolylineStyle = plStyle,
                FlowDirection = FlowDir
            };


            series1.DataPointStyle.Setters.Add(BarFormat);

            // Each location becomes three points: zero just left, the value at the key, zero just
            // right. For example, BarSize 0.05, key 2 and value 1.3 give (1.995, 0), (2, 1.3),
            // (2.005, 0). Because all spikes share one series, the line also runs along zero
            // between them.
            List<KeyValuePair<double, double>> data1 = new List<KeyValuePair<double, double>>();
            foreach (KeyValuePair<double, double> item in this.ViewModel.VelocityxVsLocation)
            {
                data1.Add(new KeyValuePair<double, double>(Math.Round(item.Key - (BarSize * 0.1), 4), 0d));
                data1.Add(new KeyValuePair<double, double>(Math.Round(item.Key, 4), Math.Round(item.Value, 4)));
                data1.Add(new KeyValuePair<double, double>(Math.Round(item.Key + (BarSize * 0.1), 4), 0d));
            }
            series1.ItemsSource = data1;

            this.VelocitySummaryChart.Series.Add(series1);

            //Extend Zero
            LineSeries series3 = new LineSeries
            {
                DependentValuePath = "Value",
                IndependentValuePath = "Key",
                DataPointStyle = new Style
                {
                    TargetType = typeof(DataPoint),
                    Setters = { new Setter(Control.TemplateProperty, null) }
                },
                PolylineStyle = new Style
                {
                    TargetType = typeof(Polyline),
                    Setters = { new Setter(Shape.StrokeThicknessProperty, 3.0) }
                },
                FlowDirection = FlowDir
            };
            series3.DataPointStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromRgb(165, 165, 165))));

            // The baseline at zero reaches 0.05 beyond the first and last keys. It uses First and
            // Last rather than XMin and XMax, so it spans all the data only when the collection is
            // ordered by key.
            List<KeyValuePair<double, double>> data3 = new List<KeyValuePair<double, double>>();
            data3.Add(new KeyValuePair<double, double>(this.ViewModel.VelocityxVsLocation.First().Key - 0.05, 0d));
            data3.Add(new KeyValuePair<double, double>(this.ViewModel.VelocityxVsLocation.Last().Key + 0.05, 0d));
            
            series3.ItemsSource = data3;

            this.VelocitySummaryChart.Series.Add(series3);





            //dummy chart so the chart will resize
            LineSeries series5 = new LineSeries
            {

                DependentValuePath = "Value",
                IndependentValuePath = "Key",
                DataPointStyle = new Style
                {
                    TargetType = typeof(DataPoint),
                    Setters =
                    {
                        new Setter(Control.HeightProperty, 8.0),
                        new Setter(Control.WidthProperty, 8.0),
                        new Setter(Control.BackgroundProperty, new SolidColorBrush(Colors.Blue)),
                        new Setter(Control.ForegroundProperty, null),
                        new Setter(Control.BorderBrushProperty, null),
                        new Setter(Control.IsTabStopProperty, false),
                    }
                },
                PolylineStyle = new Style
                {
                    TargetType = typeof(Polyline),
                    Setters =
                    {
                        new Setter(Control.TemplateProperty, null),
                        new Setter(Control.OpacityProperty, 0.0)
                    }
                },

                FlowDirection = FlowDir
            };
            


            // The raw values are plotted as 8 by 8 blue markers on a fully transparent line, so
            // the points themselves show besides the offset-point bars.
            series5.ItemsSource = this.ViewModel.VelocityxVsLocation;
            this.VelocitySummaryChart.Series.Add(series5);



            //Arrows
            Style arrowStyle = new Style(typeof(Polyline));
            Setter arrowStrokeThickness = new Setter(Shape.StrokeThicknessProperty, 3.0);
            Setter arrowStrokeLineJoin = new Setter(Shape.StrokeLineJoinProperty, PenLineJoin.Bevel);
            arrowStyle.Setters.Add(arrowStrokeThickness);
            arrowStyle.Setters.Add(arrowStrokeLineJoin);

            // Ten colours for arrows that share a location; the index chosen below wraps from 9
            // back to 0.
            SolidColorBrush cFirst = new SolidColorBrush(Colors.IndianRed);
            SolidColorBrush cSecond = new SolidColorBrush(Colors.Orange);
            SolidColorBrush cThird = new SolidColorBrush(Colors.Green);
            SolidColorBrush cFourth = new SolidColorBrush(Colors.GreenYellow);
            SolidColorBrush cFifth = new SolidColorBrush(Colors.Cyan);
            SolidColorBrush cSixth = new SolidColorBrush(Colors.BlueViolet);
            SolidColorBrush cSeventh = new SolidColorBrush(Colors.DeepPink);
            SolidColorBrush cEighth = new SolidColorBrush(Colors.DarkGoldenrod);
            SolidColorBrush cNinth  = new SolidColorBrush(Colors.LightPink);
            SolidColorBrush cTenth = new SolidColorBrush(Colors.LightGreen);
            List<SolidColorBrush> colorBank = new List<SolidColorBrush>();
            colorBank.Add(cFirst);
            colorBank.Add(cSecond);
            colorBank.Add(cThird);
            colorBank.Add(cFourth);
            colorBank.Add(cFifth);
            colorBank.Add(cSixth);
            colorBank.Add(cSeventh);
            colorBank.Add(cEighth);
            colorBank.Add(cNinth);
            colorBank.Add(cTenth);

            //Arrow Head Size
            double length = ArrowSize;
            // The head wings sit 30 degrees off the shaft. halfsize is the distance back along the
            // shaft and angfactor the sideways offset; with ArrowSize 0.2, halfsize ≈ 0.1732 and
            // angfactor is 0.1.
            double halfsize = Math.Abs(length) * Math.Cos(Math.PI / 6.0);
            double angfactor = Math.Abs(length) * Math.Sin(Math.PI / 6.0);

            // A zero or tiny ArrowSize would give a head with no width, so the sideways offset is
            // kept at least 0.001.
            if (angfactor < 0.001)
            {
                angfactor = 0.001;
            }


            // Starting below any key makes the first drawn arrow restart the colour index at 0.
            double lastXOrd = double.MinValue;
            int colorindex = 0;
            // VelocityYpointVsLocation is read at the same index, so it needs at least as many
            // entries, in matching order, as VelocityXpointVsLocation.
            for (int i = 0; i < this.ViewModel.VelocityXpointVsLocation.Count; i++)
            {

                double vertexXtmp = this.ViewModel.VelocityXpointVsLocation[i].Key;
                double vertexXval = this.ViewModel.VelocityXpointVsLocation[i].Value;

                // Points whose x component is under 0.001 in magnitude are skipped even when the y
                // component is large, and they leave lastXOrd unchanged.
                if (Math.Abs(vertexXval) < 0.001)
                {
                    continue;
                }

                double vertexYval = Math.Round(this.ViewModel.VelocityYpointVsLocation[i].Value, 4);

                // angle is the direction of the velocity vector in its own (x, y) frame and is
                // used to turn the head wings around the tip.
                double angle = Math.Atan2(vertexYval, Math.Round(this.ViewModel.VelocityXpointVsLocation[i].Value, 4));

                double vertexY = Math.Round(this.ViewModel.VelocityYpointVsLocation[i].Value, 4);
                double vertexX = Math.Round(this.ViewModel.VelocityXpointVsLocation[i].Value, 4);

                // A quarter turn maps (vx, vy) to (-vy, vx), so the tip sits vx above the axis and
                // vy to the left. For example, vx 0.5 and vy 0 give a vertical shaft of height
                // 0.5.
                Point neg90 = Rotate(new Point(vertexX, vertexY), Math.PI / 2.0);

                LineSeries seriesShaft = new LineSeries
                {
                    DependentValuePath = "Value",
                    IndependentValuePath = "Key",
                    DataPointStyle = new Style
                    {
                        TargetType = typeof(DataPoint),
                        Setters = { new Setter(Control.TemplateProperty, null) }
                    },
                    PolylineStyle = arrowStyle,
                    FlowDirection = FlowDir
                };
                // Consecutive drawn arrows at the same location within 0.001 get the next colour,
                // so up to ten stacked arrows are told apart. Any new location resets to the first
                // colour.
                if (Math.Abs(vertexXtmp - lastXOrd) < 0.001)
                {
                    colorindex++;
                    if ( colorindex > 9)
                    {
                        colorindex = 0;
                    }
                }
                else
                {
                    colorindex = 0;
                }


                seriesShaft.DataPointStyle.Setters.Add(new Setter(Control.BackgroundProperty, colorBank[colorindex]));





                // The shaft runs from the location on the zero line to the rotated tip.
                List<KeyValuePair<double, double>> AShaft = new List<KeyValuePair<double, double>>();

                AShaft.Add(new KeyValuePair<double, double>(Math.Round(vertexXtmp, 4), Math.Round(0.0, 4)));
                AShaft.Add(new KeyValuePair<double, double>(Math.Round(vertexXtmp + neg90.X, 4), Math.Round(neg90.Y, 4)));


                seriesShaft.ItemsSource = AShaft;
                VelocitySummaryChart.Series.Add(seriesShaft);

                //Arrow Head
                LineSeries seriesHead = new LineSeries
                {
                    DependentValuePath = "Value",
                    IndependentValuePath = "Key"
                };
                seriesHead.PolylineStyle = new Style
                {
                    TargetType = typeof(Polyline),
                    Setters = { new Setter(Control.TemplateProperty, null) }
                };
                seriesHead.DataPointStyle = new Style
                {
                    TargetType = typeof(DataPoint),
                    Setters = { new Setter(Control.TemplateProperty, null) }
                };
                seriesHead.FlowDirection = FlowDir;

                // Filling the three-point polyline shades the triangle it outlines, so the head is
                // solid in the arrow's colour.
                seriesHead.PolylineStyle.Setters.Add(new Setter(Shape.FillProperty, colorBank[colorindex]));




                seriesHead.DataPointStyle.Setters.Add(new Setter(Control.BackgroundProperty, colorBank[colorindex]));
                seriesHead.DataPointStyle.Setters.Add(new Setter(Control.ForegroundProperty, colorBank[colorindex]));


                // Each wing starts behind the tip at (-halfsize, ±angfactor). It is turned to the
                // velocity angle, moved onto the tip (vx, vy), then given the same quarter turn as
                // the shaft, so head and shaft share the plotted frame.
                Point AHeadp1 = Rotate(new Point(-halfsize, angfactor), angle);
                AHeadp1.X = Math.Round(AHeadp1.X + vertexX, 4);
                AHeadp1.Y = Math.Round(AHeadp1.Y + vertexY, 4);
                AHeadp1 = Rotate(AHeadp1, Math.PI / 2.0);

                Point AHeadp2 = Rotate(new Point(-halfsize, -angfactor), angle);
                AHeadp2.X = Math.Round(AHeadp2.X + vertexX, 4);
                AHeadp2.Y = Math.Round(AHeadp2.Y + vertexY, 4);
                AHeadp2 = Rotate(AHeadp2, Math.PI / 2.0);


                // Wing, tip, wing, each shifted by the location key, form the V of the head.
                List<KeyValuePair<double, double>> AHeadFinal = new List<KeyValuePair<double, double>>
                {
                    new KeyValuePair<double, double>(Math.Round(vertexXtmp + AHeadp1.X, 4), Math.Round(AHeadp1.Y, 4)),
                    new KeyValuePair<double, double>(Math.Round(vertexXtmp + neg90.X, 4), Math.Round(neg90.Y, 4)),
                    new KeyValuePair<double, double>(Math.Round(vertexXtmp + AHeadp2.X, 4), Math.Round(AHeadp2.Y, 4))
                };


                seriesHead.ItemsSource = AHeadFinal;
                VelocitySummaryChart.Series.Add(seriesHead);

                // lastXOrd is updated only for drawn arrows, so the colour test compares against
                // the last visible arrow.
                lastXOrd = vertexXtmp;
            }





            // Clearing Minimum, Maximum and Interval returns the axis to its automatic range
            // before the Actual values are read.
            LinearAxis ax = VelocitySummaryChartYAxis;
            ax.Minimum = null;
            ax.Maximum = null;
            ax.Interval = null;
            double? axMin = ax.ActualMinimum;
            double? axMax = ax.ActualMaximum;
            double? axInt = ax.ActualInterval;

            // When the automatic span is under 0.05, the axis is pinned from min - 0.025 to min +
            // 0.05 in steps of 0.01, e.g. min 0 gives -0.025 to 0.05. If either Actual value is
            // null, the comparison is false and the automatic range stays.
            if (axMax - axMin < 0.05)
            {
                VelocitySummaryChartYAxis.Minimum = axMin - 0.025;
                VelocitySummaryChartYAxis.Maximum = axMin + 0.05;
                VelocitySummaryChartYAxis.Interval = 0.01;
            }

        }



        /// <summary>
        /// Rotates p about the origin by angle radians: it converts to radius and Atan2 angle, adds
        /// the angle, and converts back. The origin stays at (0, 0) because r is 0.
        /// </summary>
        private static Point Rotate(Point p, double angle)
        {
            double r = Math.Sqrt(Math.Pow(p.X, 2) + Math.Pow(p.Y, 2));
            double ang = Math.Atan2(p.Y, p.X);
            ang = ang + angle;
            return new Point(r * Math.Cos(ang), r * Math.Sin(ang));
        }
    }
}
