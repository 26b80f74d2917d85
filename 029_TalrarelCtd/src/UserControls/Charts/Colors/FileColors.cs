using System.Collections.Generic;
using System.Drawing;
using Talrarel.Ctd.CtdFiles;
using MediaBrush = System.Windows.Media.SolidColorBrush;
using MediaColor = System.Windows.Media.Color;

namespace Talrarel.Ctd.UserControls.Charts.Colors
{
    /// <summary>
    /// The colours a file is drawn with on the map (pens and brushes) and in the charts.
    /// </summary>
    public sealed class FileColors
    {
        /// <summary>
        /// Map pen 2 wide, wide pen 3. These are GDI+ objects used for map drawing; ChartBrush is
        /// the WPF equivalent of the same colour.
        /// </summary>
        public FileColors(Color color)
        {
            Color = color;
            MapDrawingPen = new Pen(color, 2);
            MapDrawingPenWide = new Pen(color, 3);
            MapDrawingBrush = new SolidBrush(color);
            // Same ARGB values converted to a WPF colour. Freezing makes the brush read-only and
            // usable from any thread.
            ChartBrush = new MediaBrush(MediaColor.FromArgb(color.A, color.R, color.G, color.B));
            ChartBrush.Freeze();
        }

        public Color Color { get; private set; }
        public Pen MapDrawingPen { get; private set; }
        public Pen MapDrawingPenWide { get; private set; }
        public Brush MapDrawingBrush { get; private set; }
        public MediaBrush ChartBrush { get; private set; }

        /// <summary>Colours of the charted files; the last one is kept for files marked as deleted.</summary>
        public static readonly FileColors[] ChartColors =
            {
                new FileColors(Color.Red), new FileColors(Color.Blue), new FileColors(Color.Green), new FileColors(Color.DarkOrange),
                new FileColors(Color.Purple), new FileColors(Color.Brown), new FileColors(Color.Teal), new FileColors(Color.Magenta),
                new FileColors(Color.Gray)
            };

        /// <summary>
        /// With the nine colours above this is 8 (Gray). A colour appended to the array becomes the
        /// deleted colour instead.
        /// </summary>
        public static readonly int FileMarkedAsDeletedColorIndex = ChartColors.Length - 1;
        public static readonly FileColors FileMarkedAsDeletedColors = ChartColors[FileMarkedAsDeletedColorIndex];
        public static readonly FileColors DefaultSelectedFileColors = new FileColors(Color.Yellow);
        /// <summary>
        /// Alpha 200 of 255 keeps clusters slightly see-through.
        /// </summary>
        public static readonly FileColors ClusterColors = new FileColors(Color.FromArgb(200, Color.SteelBlue));
        public static readonly FileColors ClusterFontColors = new FileColors(Color.White);
        public static readonly Pen PartiallySelectedClusterPen = new Pen(Color.Orange, 3);
        public static readonly Font ClusterFont = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold);

        /// <summary>
        /// Only the four listed cast types have colours; a lookup for any other value finds no
        /// entry.
        /// </summary>
        public static readonly Dictionary<CastTypes, FileColors> FileCastTypeColors = new Dictionary<CastTypes, FileColors>
            {
                { CastTypes.Unknown, new FileColors(Color.DimGray) },
                { CastTypes.UpDown, new FileColors(Color.RoyalBlue) },
                { CastTypes.Spot, new FileColors(Color.DarkGreen) },
                { CastTypes.Invalid, new FileColors(Color.DarkRed) }
            };
    }
}
