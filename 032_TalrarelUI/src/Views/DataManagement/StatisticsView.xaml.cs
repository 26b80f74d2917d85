/*
 * Window that shows two precomputed tables, statistics and volumes, under a header of file and
 * sample-range details. It also exports both tables to CSV and prints its panel. The constructor
 * stores the tables and header strings, binds the grids and builds the header text. Export writes
 * fixed header lines, then each table's rows, and reuses the timestamp taken when the header was
 * built. Print hides the buttons, scales the panel to the page and prints it, then restores the
 * layout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Data;
using Microsoft.Win32;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataManagement
{
    public partial class StatisticsView
    {
        private DataTable _dt;
        private DataTable _dtVolume;
        private string _defaultFileName;
        private string _defaultDirectory;
        private string _sampleSelected;
        private string _firstSampleUsed;
        private string _lastSampleUsed;
        /// <summary>
        /// Set once by PopulateHeaderInformation and reused by export, so the CSV shows when the
        /// statistics were generated, not when they were exported.
        /// </summary>
        private string _dateTimeGenerated;

        // Constructor 
        public StatisticsView(DataTable dt, DataTable dtVolume, string defaultFileName, string defaultDirectory,
            string rangeSelected, string firstSampleUsed, string lastSampleUsed)
        {
            InitializeComponent();
            
            _dt = dt;
            _dtVolume = dtVolume;
            _defaultFileName = defaultFileName;
            _defaultDirectory = defaultDirectory;
            _sampleSelected = rangeSelected;
            _firstSampleUsed = firstSampleUsed;
            _lastSampleUsed = lastSampleUsed;

            // The grids show each table's DefaultView, so they reflect the tables as passed in.
            dataGridStatistics.ItemsSource = dt.DefaultView;
            VolumeStatistics.ItemsSource = dtVolume.DefaultView;
            PopulateHeaderInformation(defaultFileName, rangeSelected, firstSampleUsed, lastSampleUsed);
        }

        ///<summary>Populate header information for StatisticsView window in data management view</summary>
        public void PopulateHeaderInformation(string defaultFileName, string rangeSelected,
            string firstSampleUsed, string lastSampleUsed)
        {
            // DateTime.Now is formatted with the current culture.
            _dateTimeGenerated = Lang.StatisticsView_StatisticalanalysisGenerated + " " + DateTime.Now;
            HeaderText.Text = Lang.StatisticsView_TaltevanIq + "\n";
            HeaderText.Text += _dateTimeGenerated + "\n";
            HeaderText.Text += Lang.StatisticsView_IqDataFile + ", " + defaultFileName + "\n";
            HeaderText.Text += rangeSelected + "\n";
            HeaderText.Text += firstSampleUsed + "\n";
            HeaderText.Text += lastSampleUsed;
        }

        // Close Stats View
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }// CloseButtonClick()

        //  Export Statistics Window to a CSV.  If non-ascii characters are present, the file will be saved in UTF8 format.
        private void ExportButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog browser = new SaveFileDialog
                {
                    Filter = Lang.Common_CsvFile + " (*.csv)|*.csv"
                };

                browser.FileName = _defaultFileName + "_Statistics";
                // Path.GetDirectoryName drops the last path segment, so a stored path such as
                // C:\data\run1.dat opens the dialog in C:\data.
                browser.InitialDirectory = Path.GetDirectoryName(_defaultDirectory);

                // A cancelled or closed dialog returns false or null, and both end the export.
                if (browser.ShowDialog(Window.GetWindow(this)) != true)
                {
                    return;
                }

                int cols = _dt.Columns.Count;
                int rows = _dt.Rows.Count;
                int colsvolume = _dtVolume.Columns.Count;
                int rowsvolume = _dtVolume.Rows.Count;
                // Together the constants reserve 10 fixed lines: 8 header lines, plus a blank line
                // and a column header before the volume rows. With 5 statistics rows and 2 volume
                // rows, the array holds 17 lines, and every slot is filled.
                const int HEADER = 7;
                const int EMPTYLINE = 3;
                var lines = new string[rows + rowsvolume + EMPTYLINE + HEADER];
                // These buffers are reused for every row, and each row overwrites all of their
                // cells.
                var opline = new string[cols];
                var opline2 = new string[colsvolume];

                // add header with some info
                int j = 0;
                // The CSV header lines are fixed English text, while the on-screen header uses
                // localized strings.
                lines[j] = "TalteVan IQ (Intelligent Flow)"; j++;
                lines[j] = _dateTimeGenerated;  j++;
                lines[j] = "IQ data file, " + _defaultFileName; j++;
                lines[j] = _sampleSelected; j++;
                lines[j] = _firstSampleUsed; j++;
                lines[j] = _lastSampleUsed; j++;
                lines[j] = ""; j++;
                // The column captions are written as fixed text regardless of the table's actual
                // column names.
                lines[j] = "Field Name,Mean,Standard Deviation,Minimum,Maximum"; j++;


                foreach (DataRow r in _dt.Rows)
                {
                    int k = 0;

                    foreach (DataColumn col in _dt.Columns)
                    {
                        string column = col.ColumnName;

                        // Each cell is converted with ToString, and the cells are joined with
                        // commas as they are.
                        opline[k] = r[column].ToString();

                        k++;
                    }

                    lines[j] = String.Join(",", opline);

                    j++;
                }

                lines[j] = ""; j++;
                lines[j] = "Field Name,Volume at Start,Volume at End,Volume Delivered"; j++;
                foreach (DataRow r in _dtVolume.Rows)
                {
                    int k = 0;
                    foreach (DataColumn col in _dtVolume.Columns)
                    {
                        string column = col.ColumnName;

                        opline2[k] = r[column].ToString();

                        k++;
                    }

                    lines[j] = String.Join(",", opline2);

                    j++;
                }

                // ASCII is used when CanEncodeToAscii accepts every line. Otherwise the whole file
                // is written as UTF-8.
                File.WriteAllLines(browser.FileName, lines, lines.All(CommonUtilities.CanEncodeToAscii) ? System.Text.Encoding.ASCII : System.Text.Encoding.UTF8);
            }
            catch (Exception ex)
            {
                // Exceptions the helper does not handle are rethrown with their original stack
                // trace.
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    throw;
                }
            }
        }// ExportButtonClick()

        private void PrintButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();

                if (printDlg.ShowDialog() != true)
                {
                    return;
                }

                // The buttons are collapsed so they do not appear in the printout. The finally
                // block shows them again.
                _exportButton.Visibility = Visibility.Collapsed;
                _printButton.Visibility = Visibility.Collapsed;

               
                StackPanel pnl = _statStackPanel;

                // Save original layout and size
                Rect originalSize = new Rect(0, 0, pnl.ActualWidth, pnl.ActualHeight);

                double aph = pnl.ActualHeight;
                double apw = pnl.ActualWidth;

                //Trigger a layout of your visual
                pnl.Measure(new Size(1200, double.PositiveInfinity));
                Size desiredSize = pnl.DesiredSize;

                var capabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);
                
                // A 50-unit margin is the default on every side.
                Point origin = new Point(50, 50);
                Size size = new Size(
                    printDlg.PrintableAreaWidth - 100,
                    printDlg.PrintableAreaHeight - 100);

                // When the printer reports an imageable area, the origin is at least 50 in from
                // the edge. The target size is the smaller of the panel's size and the printable
                // space left after a 50-unit far margin.
                if (capabilities.PageImageableArea != null)
                {
                    origin = new Point(
                        Math.Max(capabilities.PageImageableArea.OriginWidth, 50),
                        Math.Max(capabilities.PageImageableArea.OriginHeight, 50));

                    size = new Size(
                        Math.Min(desiredSize.Width, (printDlg.PrintableAreaWidth - origin.X - 50)),
                        Math.Min(desiredSize.Height, (printDlg.PrintableAreaHeight - origin.Y - 50)));
                }

                //And adjust the layout size accoringly
                double scale = Math.Min(size.Width / desiredSize.Width,
                    size.Height / desiredSize.Height);

                if (scale > 1.0)
                {
                    scale = 1.0;
                }

                size = new Size(desiredSize.Width * scale, desiredSize.Height * scale);

                // A layout transform, unlike a render transform, makes the next measure and
                // arrange account for the reduced size.
                pnl.LayoutTransform = new ScaleTransform(scale, scale);

                //Position just below the header
                pnl.Measure(size);
                pnl.Arrange(new Rect(origin, size));

                // The panel is printed exactly as it was just arranged at the origin.
                printDlg.PrintVisual(pnl, "Statistics View");

                // Restore original layout and size
                pnl.LayoutTransform = new ScaleTransform(1.0, 1.0);
                pnl.Arrange(originalSize);

            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(Window.GetWindow(this), ex))
                {
                    throw;
                }
            }
            finally
            {
                // This runs after printing, after a cancel and after handled errors alike.
                _exportButton.Visibility = Visibility.Visible;
                _printButton.Visibility = Visibility.Visible;
            }
        }
    }
}
