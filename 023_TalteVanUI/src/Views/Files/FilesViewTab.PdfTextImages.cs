using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.IO;
using System.Drawing;
using System.Drawing.Printing;
using TalteVan.Globals;
using TalteVan.UI.Mvvm;
using Point = System.Windows.Point;
using MigraDocCore.Rendering;
using PdfSharpCore.Pdf;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using TalteVan.UI.Views.Files.Charts;
using TalteVan.UI.Views.Files.Panels;
using Font = System.Drawing.Font;
using PdfSharpCore;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Interaction logic for FilesViewTab.xaml
    /// </summary>
    public partial class FilesViewTab : UserControlBase<FilesViewTabModel>
    {
        /// <summary>
        /// Renders the text to a uniquely named PNG under the application data folder and returns
        /// that path for the PDF report.
        /// </summary>
        private static string PdfMakeImageOfString(string txt, double fontSize)
        {
            // A new Guid per call keeps concurrent or repeated images from overwriting each other.
            var image = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_String_" + Guid.NewGuid() + ".png");
            try
            {
                //first, create a dummy bitmap just to get a graphics object
                var dummyImage = new Bitmap(1, 1);
                var drawingDummy = System.Drawing.Graphics.FromImage(dummyImage);

                //measure the string to see how big the image needs to be

                var  drawingFont = new Font(System.Drawing.FontFamily.GenericMonospace, (int) fontSize, System.Drawing.FontStyle.Regular);
                // Verdana is preferred at one point larger; if it is not installed, GDI+
                // substitutes another family, the name check fails and the monospace font is kept.
                var drawingFont2 = new Font("Verdana", ((int) fontSize + 1));
                if (drawingFont2.Name == "Verdana")
                {
                    drawingFont = drawingFont2;
                }

                // Measuring needs a Graphics object, which is why the 1x1 bitmap exists; its size
                // does not affect the result.
                var textSize = drawingDummy.MeasureString(txt, drawingFont);
                //create a new image of the right size
                dummyImage = new Bitmap(dummyImage, (int) textSize.Width, (int) textSize.Height);
                //paint the bitmap with our text
                drawingDummy = System.Drawing.Graphics.FromImage(dummyImage);
                {
                    // Anti-aliased, grid-fitted text keeps glyphs smooth once the bitmap is scaled
                    // into the PDF.
                    drawingDummy.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    drawingDummy.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    drawingDummy.DrawString(txt, drawingFont, Brushes.Black, 0, 0);
                }
                drawingFont.Dispose();
                drawingDummy.Flush();
                drawingDummy.Dispose();
                // The Graphics object is disposed first so all drawing is complete before the file
                // is written.
                dummyImage.Save(image);
            }
            catch (Exception e)
            {
                // Failures are only shown to the user; the path is still returned, and the file
                // may not exist.
                System.Windows.MessageBox.Show(e.Message);
            }
            return image;
        }

        /// <summary>
        /// Used to make images and adjust phrase per column size for alternate pdf print.
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="fontSize"></param>
        /// <param name="boxWidthInCm"></param>
        /// <returns></returns>
        private static string PdfMakeImageOfString(string txt, double fontSize, double boxWidthInCm)
        {
            var image = Path.Combine(GlobalConstants.ApplicationDataFolder, "FT2_String_" + Guid.NewGuid() + ".png");
            try
            {
                //first, create a dummy bitmap just to get a graphics object
                var dummyImage = new Bitmap(1, 1);
                var drawingDummy = System.Drawing.Graphics.FromImage(dummyImage);


                //measure the string to see how big the image needs to be
                var  drawingFont = new Font(System.Drawing.FontFamily.GenericMonospace, (int) fontSize, System.Drawing.FontStyle.Regular);
                var drawingFont2 = new Font("Verdana", ((int) fontSize + 1));
                if (drawingFont2.Name == "Verdana")
                {
                    drawingFont = drawingFont2;
                }

                var textSize = drawingDummy.MeasureString(txt, drawingFont);

                //get width of contianing box
                var boxWidthInPixels = dummyImage.HorizontalResolution / 2.54 * boxWidthInCm;

                // Keeps a 5% margin. Example: at 96 dpi a 5 cm column is 96 / 2.54 * 5 ≈ 189 px,
                // so text must measure at most about 179.6 px.
                if (textSize.Width > (boxWidthInPixels * .95))
                {
                    while (textSize.Width > (boxWidthInPixels * .95))
                    {
                        fontSize--;
                        // Shrinking always uses Verdana, even if the monospace font was chosen
                        // above; the (int) cast drops any fraction of the starting size.
                        drawingFont = new Font("Verdana", ((int) fontSize));
                        textSize = drawingDummy.MeasureString(txt, drawingFont);
                        // Size floor: the loop stops once the size drops below 9, so long text may
                        // still overflow the column.
                        if (fontSize < 9)
                        {
                            break;
                        }
                    }
                }

                //size we want is the width of our continaing colum.
                var imageforPdf = new Bitmap((int) boxWidthInPixels, (int) textSize.Height);

                // Centres the text in the column; if the loop stopped at the size floor and the
                // text is still wider than the column, this goes negative and both ends are
                // clipped.
                var imageTextX = boxWidthInPixels / 2 - textSize.Width / 2;
                var imageTextY = 0;
                //paint the bitmap with our text
                drawingDummy = System.Drawing.Graphics.FromImage(imageforPdf);
                {
                    drawingDummy.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    drawingDummy.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    drawingDummy.DrawString(txt, drawingFont, Brushes.Black, (float) imageTextX, imageTextY);
                }
                drawingFont.Dispose();
                drawingDummy.Flush();
                drawingDummy.Dispose();
                imageforPdf.Save(image);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
            return image;
        }
    }
}
