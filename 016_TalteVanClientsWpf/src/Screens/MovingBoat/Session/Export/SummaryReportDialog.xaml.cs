/*
 * Builds a printable summary report and sends it to a printer or to a PDF file. The constructor
 * collects the dialog's main page grid plus one off-screen chart grid per measurement, while a
 * twin set of charts fills the on-screen chart grid. For output, each collected grid is laid out
 * at the printable width, rendered to a 300 DPI bitmap and sliced into page-height images. Each
 * cut is moved upward to a row of near-uniform colour so charts are not split. The slices become
 * FixedPages of one FixedDocument, which is either handed to the print dialog or written to an
 * in-memory XPS package and converted to PDF.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Packaging;
using System.Threading.Tasks;
using Microsoft.Win32;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Clients.Wpf.Controls.Charting;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Screens.Settings;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Globals;
using TalteVan.Localization;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using PdfSharp.Xps;
using PdfDocument = PdfSharp.Xps.XpsModel.XpsDocument;
using Size = System.Windows.Size;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Rectangle = System.Drawing.Rectangle;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Export
{
    /// <summary>
    /// Interaction logic for SummaryReportDialog.xaml
    /// </summary>
    public partial class SummaryReportDialog : SmartDialogWithModel<SummaryReportModel>
    {
        /// <summary>
        /// Session name without its extension, used as the default PDF file name.
        /// </summary>
        private readonly string _sessionDisplayName;
        /// <summary>
        /// Grids to output, in order: index 0 is the main page grid, followed by one off-screen
        /// chart grid per measurement; only index 0 has its width restored after output.
        /// </summary>
        private readonly List<Grid> _printableGrids = new List<Grid>();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryReportDialog"/> class.
        /// </summary>
        public SummaryReportDialog(MovingBoatDataSessionModel dataSession, List<MovingBoatAdcpMeasurementModel> adcpMeasurements)
        {
            InitializeComponent();
            ViewModel = new SummaryReportModel(dataSession);

            _sessionDisplayName = Path.GetFileNameWithoutExtension(dataSession.GetSessionDisplayName());
            CreateDynamicChartGrid(adcpMeasurements);
        }

        #endregion

        #region Constructor Helper Methods

        /// <summary>
        /// Row heights in WPF layout units: each chart takes 200 plus a 10 separator, each header
        /// 40 plus a 10 separator.
        /// </summary>
        private const int ChartRowHeight = 200;
        private const int ChartHeaderHeight = 40;
        private const int SeparatorRowHeight = 10;
        /// <summary>
        /// 300 DPI divided by WPF's 96 units per inch, so one layout unit becomes 3.125 bitmap
        /// pixels; a 768-wide grid renders 2400 pixels wide.
        /// </summary>
        private const double DpiScale = 3.125;
        private const int DpiX = 300;
        private const int DpiY = 300;

        private void CreateDynamicChartGrid(List<MovingBoatAdcpMeasurementModel> adcpMeasurements)
        {
            // The main page grid is always output, even when chart output is turned off below.
            _printableGrids.Add(_mainPageGrid);

            if (WpfSettings.MovingBoatSummaryReportChartType == SummaryReportChartType.None)
                return;

            foreach (var measurement in adcpMeasurements)
            {
                // Each measurement gets two separate display-data instances, one for the on-screen
                // grid and one for the printable grid, so the two grids do not share chart models.
                var chartsDisplayData = new ChartsDisplayData(
                      measurement.DisplayData,
                      AppLogicSettings.MovingBoatSummaryReportShowQCWarningsOnCharts);
                var chartsDisplayDataDup = new ChartsDisplayData(
                      measurement.DisplayData,
                      AppLogicSettings.MovingBoatSummaryReportShowQCWarningsOnCharts);
                
                // Header text is the measurement display name, a dash, then the site comments.
                string transectId = measurement.AdcpMeasurementDisplayName;

                transectId += " - ";
                transectId += measurement.TransectSetup.SiteInformation.Comments;

                // Off-screen grid with the same header and charts for this measurement; it is only
                // kept in the printable list.
                var yeetGrid = new Grid();

                AddChartHeader(_dynamicChartGrid, transectId);
                AddChartHeader(yeetGrid, transectId);


                switch (WpfSettings.MovingBoatSummaryReportChartType)
                {
                    case SummaryReportChartType.TimeSeriesTransect:
                        AddTimeSeriesCharts(chartsDisplayData, _dynamicChartGrid);
                        AddTransectCharts(chartsDisplayData, _dynamicChartGrid);
                        AddTimeSeriesCharts(chartsDisplayDataDup, yeetGrid);
                        AddTransectCharts(chartsDisplayDataDup, yeetGrid);
                        break;
                    case SummaryReportChartType.TimeSeries:

                        AddTimeSeriesCharts(chartsDisplayData, _dynamicChartGrid);
                        AddTimeSeriesCharts(chartsDisplayDataDup, yeetGrid);
                        break;
                    case SummaryReportChartType.Transect:
                        AddTransectCharts(chartsDisplayData, _dynamicChartGrid);
                        AddTransectCharts(chartsDisplayDataDup, yeetGrid);
                        break;
                    // Any value outside the four known chart types throws; None cannot reach this
                    // switch because of the early return above, but still has a case.
                    default: throw new ArgumentOutOfRangeException();
                    case SummaryReportChartType.None:
                        break;
                        
                }
                // 768 equals the 8-inch printable width used for PDF output (8 × 96).
                double pageWidth = 768;
                yeetGrid.Width = pageWidth;
                yeetGrid.UpdateLayout();
                // An element outside the visual tree gets no layout pass of its own, so it is
                // measured unbounded to find its natural height, then measured and arranged at
                // that height so ActualHeight is set before rendering.
                yeetGrid.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var pageSize = new Size(pageWidth, yeetGrid.DesiredSize.Height);
                yeetGrid.Measure(pageSize);
                yeetGrid.Arrange(new Rect(pageSize));
                _printableGrids.Add(yeetGrid);
            }
        }

        private static void AddTimeSeriesCharts(ChartsDisplayData chartsDisplayData, Grid grid)
        {
            AddChart(chartsDisplayData.TimeSeriesLineChart1.ChartModel, grid);
            AddChart(chartsDisplayData.TimeSeriesLineChart2.ChartModel, grid);
            // The setting counts visible time-series charts: charts 1, 2 and 5 are always added,
            // chart 3 from a count of 4, chart 4 from 5; for example, a count of 3 yields charts
            // 1, 2 and 5.
            if (WpfSettings.MovingBoatVisibleTimeSeriesChartCount >= 4)
                AddChart(chartsDisplayData.TimeSeriesLineChart3.ChartModel, grid);
            if (WpfSettings.MovingBoatVisibleTimeSeriesChartCount >= 5)
                AddChart(chartsDisplayData.TimeSeriesLineChart4.ChartModel, grid);
            AddChart(chartsDisplayData.TimeSeriesLineChart5.ChartModel, grid);
        }

        private static void AddTransectCharts(ChartsDisplayData chartsDisplayData, Grid grid)
        {
            AddChart(chartsDisplayData.TransectTimeSeriesChart.ChartModel, grid);
            AddChart(chartsDisplayData.TransectShipTrackChart.ChartModel, grid);
            AddChart(chartsDisplayData.TransectColorMapChart.ChartModel, grid);
        }

        /// <summary>
        /// Appends a 40-high header row and a 10-high separator, and puts the text in the header
        /// row, two rows from the end.
        /// </summary>
        private static void AddChartHeader(Grid grid, string transectId)
        {

            TextBlock textBlock = new TextBlock
            {
                Text = transectId,
                FontSize = 14,
                FontWeight = FontWeights.Bold,
                TextWrapping = TextWrapping.Wrap
            };
            var blankRow = new RowDefinition
            {
                Height = new GridLength(ChartHeaderHeight),
            };
            var separatorRow = new RowDefinition
            {
                Height = new GridLength(SeparatorRowHeight),
            };
            grid.RowDefinitions.Add(blankRow);
            grid.RowDefinitions.Add(separatorRow);
            // Place the control within the row
            Grid.SetRow(textBlock, grid.RowDefinitions.Count - 2);
            grid.Children.Add(textBlock); 

        } 

        private static void AddChart(ChartModel chartModel, Grid grid)
        {
            var control = new ChartControl();
            // Turns off mouse input on the chart model itself, which also affects any other
            // control bound to the same model.
            chartModel.AllowMouseInput = false;
            control.DataContext = chartModel;
            var chartRow = new RowDefinition
            {
                Height = new GridLength(ChartRowHeight),
            };
            var separatorRow = new RowDefinition
            {
                Height = new GridLength(SeparatorRowHeight),
            };
            grid.RowDefinitions.Add(chartRow);
            grid.RowDefinitions.Add(separatorRow);
            // Place the control within the row
            Grid.SetRow(control, grid.RowDefinitions.Count - 2);
            grid.Children.Add(control);
        }

        #endregion

        #region Event Handlers

        private void Close(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// ShowDialog returns a nullable bool, so anything but true, including cancel, returns
        /// without printing.
        /// </summary>
        private async void Print(object sender, RoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();

            // Show the dialog and process the printing
            if (printDlg.ShowDialog() != true)
                return;
            ViewModel.BusyStatus.StartUIBlockingOperation(Lang.MovingBoat_SummaryReport_PreparingToPrint);
            // Awaiting the short delay yields the UI thread, so the busy status can appear before
            // the blocking page generation starts.
            await Task.Delay(100);
            Print(printDlg);
            ViewModel.BusyStatus.FinishUIBlockingOperation();
        }

        private void Print(PrintDialog printDlg)
        {
            PlatformUtilities.DispatcherInvoke((() =>
            {
                // Sizes come from the capabilities for the chosen ticket: the imageable extent
                // sets the slice size, the dialog's printable area sets the page size, and the
                // imageable origin offsets each image.
                var printCapabilities = printDlg.PrintQueue.GetPrintCapabilities(printDlg.PrintTicket);
                var document = new FixedDocument();
                try
                {
                    // If the printer reports no imageable area, no pages are generated and an
                    // empty document is still sent.
                    if (printCapabilities.PageImageableArea != null)
                    {
                        GenerateAllPages(document, printCapabilities.PageImageableArea.ExtentWidth, printCapabilities.PageImageableArea.ExtentHeight, printDlg.PrintableAreaWidth, printDlg.PrintableAreaHeight, printCapabilities.PageImageableArea.OriginWidth, printCapabilities.PageImageableArea.OriginHeight);

                    }
                }
                finally
                {
                    // GenerateAllPages sets the first grid's width to the printable width;
                    // resetting it to NaN returns it to automatic width, even if page generation
                    // throws.
                    if (_printableGrids.Count > 0)
                    {
                        _printableGrids[0].Width = double.NaN;
                        _printableGrids[0].UpdateLayout();

                    }

                }

                // The string is the job description passed to the print queue.
                printDlg.PrintDocument(document.DocumentPaginator, "Discharge Summary Report");
            }));
        }


        private async void SavePdf(object sender, RoutedEventArgs e)
        {
            // The default file name is the session name with a .pdf extension.
            SaveFileDialog saveFileDlg = new SaveFileDialog
            {
                Filter = @"Pdf file (*.pdf) | *.pdf",
                FilterIndex = 1,
                FileName = _sessionDisplayName + @".pdf",
            };

            if (saveFileDlg.ShowDialog() != true)
                return;

            ViewModel.BusyStatus.StartUIBlockingOperation(Lang.MovingBoat_SummaryReport_PreparingToPrint);
            await Task.Delay(100);
            FixedDocument document = new FixedDocument();
            try
            {
                PlatformUtilities.DispatcherInvoke((() =>
                {
                    // Fixed letter-size layout in WPF units: printable area 768 × 1008 (8 × 10.5
                    // inches) and page 816 × 1056 (8.5 × 11 inches), with no origin offset; for
                    // the first grid, slices are at most 1008 × 3.125 = 3150 pixels high.
                    GenerateAllPages(document, 8 * 96, 10.5 * 96, 8.5 * 96, 11 * 96, 0, 0);

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (Package package = Package.Open(memoryStream, FileMode.Create))
                        {
                            XpsDocument xpsDocument = new XpsDocument(package);
                            XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
                            xpsWriter.Write(document);
                            // The XPS document and its package are closed, which writes their
                            // content into the memory stream, before PdfSharp opens that stream.
                            xpsDocument.Close();
                        }

                        PdfDocument pdfDocument = PdfDocument.Open(memoryStream);
                        XpsConverter.Convert(pdfDocument, saveFileDlg.FileName, 0);
                    }
                }));
            }
            finally
            {
                if (_printableGrids.Count > 0)
                {
                    _printableGrids[0].Width = double.NaN;
                    _printableGrids[0].UpdateLayout();
                   
                }

                
            }
            // The busy status is cleared only after the PDF has been written.
            ViewModel.BusyStatus.FinishUIBlockingOperation();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Frees the GDI bitmap handle created by Bitmap.GetHbitmap, which garbage collection does
        /// not release.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Runs per grid in list order and appends pages to the same document, so the main page
        /// comes first and each measurement starts on a fresh page.
        /// </summary>
        private void GenerateAllPages(FixedDocument document, double pdfPrintableWidth, double pdfPrintableHeight, double pdfPageWidth, double pdfPageHeight, double originWidth, double originHeight)
        {
            // Page generation
            for (var index = 0; index < _printableGrids.Count; index++)
            { 
                
                var printable = _printableGrids[index];
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    PlatformUtilities.DispatcherInvoke((() =>
                    {
                        // Forces the grid to the printable width so text wraps and charts lay out
                        // at output width before rendering.
                        printable.Width = pdfPrintableWidth;
                        printable.UpdateLayout();
                        printable.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        var pageSize = new Size(pdfPrintableWidth, printable.DesiredSize.Height);
                        printable.Measure(pageSize);
                        printable.Arrange(new Rect(pageSize));

                        // Bitmap size is the layout size times 3.125, at 300 DPI in premultiplied
                        // BGRA; for example, 768 × 1200 units becomes 2400 × 3750 pixels.
                        RenderTargetBitmap rtb = new RenderTargetBitmap(
                            Convert.ToInt32(pdfPrintableWidth * DpiScale), Convert.ToInt32(printable.ActualHeight * DpiScale),
                            DpiX, DpiY, PixelFormats.Pbgra32);

                        rtb.Render(printable);
                        PngBitmapEncoder pngImage = new PngBitmapEncoder
                        {
                            Frames = { BitmapFrame.Create(rtb) }
                        };

                        pngImage.Save(memoryStream);
                    }));


                    // GDI+ reads the PNG back from the stream, and the stream must stay open while
                    // the bitmap is used; the enclosing using block covers all the slicing below.
                    var bmp = new Bitmap(memoryStream);
                    PlatformUtilities.DispatcherInvoke((() =>
                    {
                        document.DocumentPaginator.PageSize =
                            new Size(pdfPageWidth, pdfPageHeight);
                    }));

                    int breakRow = 0;
                    int prevBreak = 0;
                    // Maximum slice height in pixels: printable height × 3.125 for the first grid;
                    // later grids use the fixed 2750.
                    int maxPDFpageSize = Convert.ToInt32(pdfPrintableHeight * DpiScale);
                    if (index > 0)
                        maxPDFpageSize = Convert.ToInt32(2750d);
                    
                    // Slices are cut only while more than one full slice remains; whatever is
                    // left, or the whole bitmap if it fits, becomes the last page below.
                    while (breakRow < (bmp.Height - maxPDFpageSize))
                    {
                        // finding break point
                        breakRow += maxPDFpageSize;

                        // Walks the cut upward one row at a time until a row with low colour
                        // spread is found, so the cut falls in blank space rather than through a
                        // chart.
                        while (!IsRowGoodBreakingPoint(bmp, breakRow))
                        {
                            breakRow -= 1;
                        }

                        // generate current page
                        PageContent pageContent = GeneratePageContent(bmp, prevBreak, breakRow,
                            document.DocumentPaginator.PageSize.Width,
                            document.DocumentPaginator.PageSize.Height,
                            originWidth,originHeight,  pdfPrintableWidth, pdfPrintableHeight);
                        PlatformUtilities.DispatcherInvoke((() =>
                        {
                            document.Pages.Add(pageContent);
                        }));

                        prevBreak = breakRow;
                    }

                    // last page   
                    PageContent lastPageContent = GeneratePageContent(bmp, prevBreak, bmp.Height,
                        document.DocumentPaginator.PageSize.Width,
                        document.DocumentPaginator.PageSize.Height,
                        originWidth, originHeight, pdfPrintableWidth, pdfPrintableHeight);
                    // The remainder from the last cut to the bottom is always added, so every grid
                    // yields at least one page.
                    PlatformUtilities.DispatcherInvoke((() =>
                    {
                        document.Pages.Add(lastPageContent);
                    }));
                }


            }

        }

        /// <summary>
        /// Builds one page from pixel rows top to bottom − 1 of the rendered grid; all WPF objects
        /// are created through the dispatcher, and the content is returned after that call.
        /// </summary>
        private static PageContent GeneratePageContent(Bitmap bmp, int top, int bottom, double pageWidth,
            double pageHeight, double originWidth, double originHeight, double pdfPrintableWidth, double pdfPrintableHeight)
        {
            PageContent content = null;
            
            PlatformUtilities.DispatcherInvoke((() =>
            {
                var fixedPage = new FixedPage
                {
                    Width = pageWidth,
                    Height = pageHeight
                };

                int height = bottom - top;
                // Copies only the slice into a new 32-bit ARGB bitmap of full width and bottom −
                // top rows.
                Bitmap  croppedBmp = bmp.Clone(new Rectangle(0, top, bmp.Width, height), PixelFormat.Format32bppArgb);
                var image = new System.Windows.Controls.Image();
                BitmapSource bmpSource;
                // The slice reaches WPF through a GDI bitmap handle; the finally block frees both
                // the handle and the cropped bitmap once the BitmapSource exists.
                IntPtr hBitmap = croppedBmp.GetHbitmap();
                try
                {
                    bmpSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
                        Int32Rect.Empty,
                        BitmapSizeOptions.FromWidthAndHeight(bmp.Width, height));
                }
                finally
                {
                    DeleteObject(hBitmap);
                    croppedBmp.Dispose();
                }

                image.Source = bmpSource;
                image.VerticalAlignment = VerticalAlignment.Top;
               
                fixedPage.Children.Add(image);

                content = new PageContent();
                ((IAddChild)content).AddChild(fixedPage);

                // Offsets the image by the imageable-area origin and sizes its box to the
                // printable area, in page units.
                FixedPage.SetLeft(image, originWidth);
                FixedPage.SetTop(image, originHeight);

                image.Width = pdfPrintableWidth;
                image.Height = pdfPrintableHeight;
            }));

            return content;
        }

        /// <summary>
        /// A row is a good break when its colour spread is below the fixed limit; a completely
        /// uniform row scores 0.
        /// </summary>
        private static bool IsRowGoodBreakingPoint(Bitmap bmp, int row)
        {
            const int maxRowDeviation = 1627500;

            var dev = RowPixelDeviation(bmp, row);
            return dev < maxRowDeviation;
        }

        /// <summary>
        /// Returns a spread measure for one row. Each pixel's three colour bytes are packed into
        /// one integer with alpha 0, and a running mean of those integers is kept. The squared
        /// difference of each pixel from the mean so far is summed, and the result is the square
        /// root of that sum over the pixel count; a row of identical pixels gives 0.
        /// </summary>
        private static unsafe double RowPixelDeviation(Bitmap bmp, int row)
        {
            int pixelList = 0;
            double totalRGB = 0;
            double.TryParse("0.00", out var sigma);
            var m = 0.0;

            // The whole bitmap is locked for each row checked and unlocked before returning; row
            // must be within 0 to Height − 1.
            var bitmapData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                ImageLockMode.ReadOnly, bmp.PixelFormat);
            var stride = bitmapData.Stride;
            var scan0 = (byte*)bitmapData.Scan0;

            // Stride is the byte length of one stored row, so this points at the first pixel of
            // the requested row.
            scan0 += (stride * row);

            for (var i = 0; i < bmp.Width; ++i)
            {

                pixelList++;
                var blue = (int)scan0[1];
                var green = (int)scan0[2];
                var red = (int)scan0[3];
                int rgb = Color.FromArgb(0, red, green, blue).ToArgb();
                totalRGB += rgb;
                var avgRGB = totalRGB / pixelList;
                sigma += Math.Pow(rgb - avgRGB, 2.0);
                m = Math.Sqrt(sigma / pixelList);

                scan0 += 4;
            }
            bmp.UnlockBits(bitmapData);

            return m;
        }

        #endregion
    }
}
