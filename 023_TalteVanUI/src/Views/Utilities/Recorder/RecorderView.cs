/*
 * Shows how full the data drive is as a two-colored pie with free and used text above and below
 * it, and offers an erase-all command. Drive space is queried again on every render. Erase-all
 * shows an error while a data file is open. Otherwise it pushes RecorderEraseAllView as a popup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.Views.Utilities.Recorder
{
    public sealed class RecorderView : View
    {
        private readonly Font _font;

        public RecorderView() : base(Lang.HH_Utilities_Recorder_Title)
        {
            _font = Fonts.GetFont();
            InitializeComponent();
        }

        public void InitializeComponent()
        {
            LeftSoftButton = AddChild(new Button(Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, (a, b) =>
                                                                                                            Navigator.PopView()));
            RightSoftButton = AddChild(new Button(Lang.HH_Utilities_Recorder_EraseAll, ButtonType.SoftRight, (a, b) =>
                                                                                                              {
                                                                                                                  if (AppContext.DataCollectionModel.DataFile == null)
                                                                                                                      Navigator.PushPopupView(new RecorderEraseAllView());
                                                                                                                  else
                                                                                                                      Navigator.PushPopupView(new MessageBox(Lang.HH_Utilities_Recorder_EraseAll_CloseActiveDataFile, Lang.SS_Common_Error));
                                                                                                              }));
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            var totalFrameOffset = new Point(offset.X + Frame.Left, offset.Y + Frame.Top);
            // The base view is drawn first, so the chart and text appear on top of it.
            base.RenderToGraphics(graphics, offset);
            // A 34-pixel band at the top and at the bottom is excluded. The centre lies midway
            // between the bands, and the radius is half the remaining height less 35, which leaves
            // room for the two text lines drawn 20 pixels inside each band.
            var center = new Point(totalFrameOffset.X + Frame.Width / 2, totalFrameOffset.Y + 34 + (Frame.Height - 34 - 34) / 2);
            var circleRadius = (Frame.Height - 34 - 34) / 2 - 35;
            GlobalUtilities.GetDataDriveSpace(out var totalMegabytes, out var totalFreeMegabytes);
            var percentFree = 100 * totalFreeMegabytes / totalMegabytes;
            var dataSpaceBrush = new SolidBrush(Theme.TextColor);
            var freeDataSpaceColor = Theme.FocusColor;
            var usedDataSpaceColor = Theme.MainColor;
            var freeText = string.Format(NumberFormatInfo.InvariantInfo, "{0}: {1}{2} ({3}%)", Lang.HH_Utilities_Recorder_Free, totalFreeMegabytes, Lang.SS_Common_Megabyte_Abbreviation, percentFree);
            var usedText = string.Format(NumberFormatInfo.InvariantInfo, "{0}: {1}{2} ({3}%)", Lang.HH_Utilities_Recorder_Used, totalMegabytes - totalFreeMegabytes, Lang.SS_Common_Megabyte_Abbreviation, 100 - percentFree);
            graphics.GdiGraphics.DrawString(freeText, _font, dataSpaceBrush, center.X, totalFrameOffset.Y + 34 + 20, new StringFormat
                                                                                                                      {
                                                                                                                          Alignment = StringAlignment.Center,
                                                                                                                          LineAlignment = StringAlignment.Center
                                                                                                                      });
            graphics.GdiGraphics.DrawString(usedText, _font, dataSpaceBrush, center.X, totalFrameOffset.Y + Frame.Height - 34 - 20, new StringFormat
                                                                                                                                    {
                                                                                                                                        Alignment = StringAlignment.Center,
                                                                                                                                        LineAlignment = StringAlignment.Center
                                                                                                                                    });
            // Two pie slices are drawn. The first, for k = 0, is the free share, centred on the
            // top of the circle and running from -free/2 to +free/2 percent. The second is the
            // used share, running from free/2 to 100 - free/2. For example, with 30% free, the
            // free slice spans -15 to 15 and the used slice spans 15 to 85.
            for (var k = 0; k < 2; k++)
            {
                var descending = k == 0;
                // Each polygon starts at the centre, so the arc points make a pie slice rather
                // than a segment.
                var points = new List<Point>
                             {
                                 center
                             };
                var startPercent = descending ? -percentFree / 2d : percentFree / 2d;
                var endPercent = descending ? percentFree / 2d : 100 - percentFree / 2d;
                // Points are placed every half percent, which is 1.8 degrees apart.
                for (var p = startPercent; p <= endPercent; p += 0.5)
                {
                    // 0% is at the top and percentages increase clockwise, so 25% lies at the
                    // right edge.
                    var radians = 2d * Math.PI * (p / 100);
                    points.Add(new Point((int)Math.Round(center.X + circleRadius * Math.Sin(radians)), (int)Math.Round(center.Y - circleRadius * Math.Cos(radians))));
                }

                var brush = new SolidBrush(descending ? freeDataSpaceColor : usedDataSpaceColor);
                graphics.GdiGraphics.FillPolygon(brush, points.ToArray());
            }

            // At 0% or 100% free, one slice shrinks to a single point and a line marks the
            // boundary. At 0% the line runs up from the centre in the free color, and at 100% it
            // runs down to the 50% point in the used color.
            if (percentFree == 0) graphics.DrawLine(freeDataSpaceColor, center.X, center.Y, center.X, center.Y - circleRadius);
            else if (percentFree == 100) graphics.DrawLine(usedDataSpaceColor, center.X, center.Y, center.X, center.Y + circleRadius);
        }
    }
}
