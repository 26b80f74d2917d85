using System;
using System.Drawing;
using System.IO;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Views.DataCollection.Discharge;
using TalteVan.UI.Views.DataCollection.General;
using TalteVan.Units;

namespace TalteVan.UI
{
    /// <summary>
    /// Helpers shared by the handheld views: images, drawing, time conversion and error messages.
    /// </summary>
    public static class UIUtilities
    {
        /// <summary>
        /// Images are read from the Images folder beside the program; a missing file gives null,
        /// which the controls draw as no icon.
        /// </summary>
        public static Bitmap LoadGlobalImage(string path)
        {
            var fullPath = Path.Combine(Path.Combine(GlobalConstants.ApplicationExeFolder, "Images"), path);
            return File.Exists(fullPath) ? new Bitmap(fullPath) : null;
        }

        /// <summary>
        /// Like LoadGlobalImage, but an unreadable file also gives null.
        /// </summary>
        public static Bitmap TryLoadGlobalImage(string path)
        {
            try
            {
                return LoadGlobalImage(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A view's own images sit in a folder named after the view.
        /// </summary>
        public static Bitmap LoadLocalImage(object owner, string name)
        {
            return LoadGlobalImage(Path.Combine(owner.GetType().Name, name));
        }

        public static PictureBox CreatePictureBoxFromLocalAssetCentered(object owner, string name, Point center)
        {
            var image = LoadLocalImage(owner, name) ?? new Bitmap(1, 1);
            return new PictureBox(image, new Point(center.X - image.Width / 2, center.Y - image.Height / 2));
        }

        /// <summary>
        /// With centered true the point is the middle of the frame, otherwise its top left corner.
        /// </summary>
        public static Rectangle GetFrame(bool centered, Point point, Size size)
        {
            return centered
                ? new Rectangle(point.X - size.Width / 2, point.Y - size.Height / 2, size.Width, size.Height)
                : new Rectangle(point, size);
        }

        public static void DrawCenteredString(Graphics graphics, string text, Font font, Brush brush, Point center)
        {
            var size = graphics.MeasureString(text, font);
            graphics.DrawString(text, font, brush, center.X - size.Width / 2, center.Y - size.Height / 2);
        }

        public static void DrawLeftArrow(GraphicsX graphics, Color color, int x, int centerY, int size)
        {
            graphics.GdiGraphics.FillPolygon(new SolidBrush(color), new[] { new Point(x, centerY), new Point(x + size * 2, centerY - size * 2), new Point(x + size * 2, centerY + size * 2) });
        }

        public static void DrawRightArrow(GraphicsX graphics, Color color, int x, int centerY, int size)
        {
            graphics.GdiGraphics.FillPolygon(new SolidBrush(color), new[] { new Point(x, centerY), new Point(x - size * 2, centerY - size * 2), new Point(x - size * 2, centerY + size * 2) });
        }

        public static void DrawTopArrow(GraphicsX graphics, Color color, int centerX, int y, int size)
        {
            graphics.GdiGraphics.FillPolygon(new SolidBrush(color), new[] { new Point(centerX, y), new Point(centerX - size * 2, y + size * 2), new Point(centerX + size * 2, y + size * 2) });
        }

        public static void DrawBottomArrow(GraphicsX graphics, Color color, int centerX, int y, int size)
        {
            graphics.GdiGraphics.FillPolygon(new SolidBrush(color), new[] { new Point(centerX, y), new Point(centerX - size * 2, y - size * 2), new Point(centerX + size * 2, y - size * 2) });
        }

        /// <summary>
        /// 0xRRGGBB to a color.
        /// </summary>
        public static Color ToColor(int rgb)
        {
            return Color.FromArgb((rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
        }

        public static bool IsNullOrValue(this string text, string value)
        {
            return GlobalUtilities.IsNullOrValue(text, value);
        }

        /// <summary>
        /// Adds a row of a report table.
        /// </summary>
        public static void Add(this System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, string>> rows, string key, string value)
        {
            rows.Add(new System.Collections.Generic.KeyValuePair<string, string>(key, value));
        }

        public static string FormatWith(this string format, params object[] args)
        {
            return String.Format(format, args);
        }

        public static DateTime UtcToLocalTime(this DateTime utc)
        {
            return utc + AppSettings.LocalTimeOffsetFromUtc;
        }

        public static DateTime LocalToUtcTime(DateTime local)
        {
            return local - AppSettings.LocalTimeOffsetFromUtc;
        }

        public static string ConvertToDisplayUnitAndFormat(this double value, Measurement measurement)
        {
            return measurement.ConvertToDisplayUnitAndFormat(value);
        }

        public static string ConvertToDisplayUnitAndFormatWithUnitName(this double value, Measurement measurement)
        {
            return measurement.ConvertToDisplayUnitAndFormatWithUnitName(value);
        }

        /// <summary>
        /// The data collection view that fits the mode of the open data file.
        /// </summary>
        public static View CreateAppropriateDataCollectionView()
        {
            if (AppContext.DataCollectionModel.DataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                return new DischargeDataCollectionView();
            }
            return new GeneralDataCollectionView();
        }

        /// <summary>
        /// File and settings errors are shown to the user and count as handled; any other error is
        /// left to the caller.
        /// </summary>
        public static bool HandleCommonException(this Exception exception)
        {
            if (!(exception is IOException || exception is UnauthorizedAccessException || exception is PersistenceException))
            {
                return false;
            }
            GlobalUtilities.SaveCrashReport(exception);
            AppContext.Navigator.PushPopupView(new FormsX.MessageBox(exception.Message, Lang.SS_Common_Error));
            return true;
        }
    }
}
