// Stand-in for PDFsharp's XPS-to-PDF converter (PdfSharp.Xps.XpsConverter), handing the drawing on
// to PdfSharpCore. It draws what WPF writes for the RSQ program's printed reports: canvases with
// transforms and clips, solid-filled and stroked paths, text runs (Glyphs) and images.
using System;
using PdfSharpCore.Pdf;
using PdfSharp.Xps.XpsModel;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        /// <summary>Writes the document with the given index of the XPS file as a PDF file.</summary>
        public static void Convert(XpsDocument xpsDocument, string pdfFilename, int docIndex)
        {
            using (var pdf = new PdfDocument())
            {
                foreach (var page in xpsDocument.GetDocuments()[docIndex])
                    new FixedPageRenderer(page).Render(pdf.AddPage());
                pdf.Save(pdfFilename);
            }
        }
    }
}
