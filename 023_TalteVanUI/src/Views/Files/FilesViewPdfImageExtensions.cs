using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// The report adds its pictures (the logo and the rendered charts and tables) by file name;
    /// MigraDocCore takes them as image sources, read here through ImageSharp.
    /// </summary>
    internal static class FilesViewPdfImageExtensions
    {
        public static Image AddImage(this Cell cell, string fileName)
        {
            return cell.AddImage(FromFile(fileName));
        }

        public static Image AddImage(this Section section, string fileName)
        {
            return section.AddImage(FromFile(fileName));
        }

        private static ImageSource.IImageSource FromFile(string fileName)
        {
            if (ImageSource.ImageSourceImpl == null)
            {
                ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
            }
            return ImageSource.FromFile(fileName);
        }
    }
}
