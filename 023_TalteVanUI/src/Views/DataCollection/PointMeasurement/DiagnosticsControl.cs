/*
 * Draws a small diagnostics plot: every beam's profile as a black line against range, scaled to
 * fill the inset frame, with the SNRs of up to four beams printed in the corners. SetData stores
 * the sample and requests a redraw. RenderToGraphics draws nothing at all until a sample with at
 * least one range bin is set.
 */
using System;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.Utilities;
using TalteVan.UI.FormsX;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollection.PointMeasurement
{
    public class DiagnosticsControl : Control
    {
        #region Private Variables - Initialize on Create

        private DiagnosticsSample _data;
        private ProbeInfo _probeInfo;

        #endregion

        /// <summary>
        /// Fixed frame, 129 by 158, placed at 108,41.
        /// </summary>
        public DiagnosticsControl()
            : base(new Rectangle(108, 41, 129, 158))
        {
        }

        public void SetData(DiagnosticsSample data, ProbeInfo probeInfo)
        {
            _data = data;
            _probeInfo = probeInfo;
            NotifyChanged();
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            var dataCached = _data;
            if (dataCached == null) return;
            if (!dataCached.ProfileRange.Any()) return;
            const float Padding = 4;
            Font font = UIConstants.StandardFont;
            // Inset by 4 on each side; with the default frame this gives 121 by 150.
            var topRectangle = Rectangle.Inflate(Frame, -(int)Padding, -(int)Padding);
            graphics.GdiGraphics.FillRectangle(Brushes.White, Frame);
            graphics.GdiGraphics.DrawRectangle(Pens.White, topRectangle);

            // X spans from the first range bin to the last, so if the last bin is not above the
            // first, xScale is 0.
            double minX = dataCached.ProfileRange[0];
            // Y limits are taken over all beams, so every beam shares one vertical scale and the
            // lines stay comparable.
            double minY = dataCached.Beams.Min(b => b.Profile.Min());

            double maxX = dataCached.ProfileRange[dataCached.ProfileRange.Count - 1];
            double maxY = dataCached.Beams.Max(b => b.Profile.Max());

            // Scales are shrunk by 4 to leave a 2-pixel margin on each side. A flat profile (max
            // equals min, e.g. all zeros out of the water) or a single range bin gets scale 0, so
            // it is drawn along the bottom or the left edge.
            double xScale = maxX > minX ? (topRectangle.Width - 4) / (maxX - minX) : 0;
            double yScale = maxY > minY ? (topRectangle.Height - 4) / (maxY - minY) : 0;
            // The four corner labels show the beams' SNRs; a beam the probe lacks shows as NaN.
            var snrs = Enumerable.Range(0, 4).Select(ix => ix < dataCached.Adv.Snr.GetBeamCount() ? dataCached.Adv.Snr.GetItem(ix) : double.NaN).ToArray();
            
            foreach (var beam in _data.Beams)
            {
                // Profile entry ix is plotted at ProfileRange[ix], so a profile must not be longer
                // than ProfileRange. Y grows downward: with an inset height of 150 and values from
                // 0 to 146, yScale is 1, so a value of 10 lands 12 pixels above the inset bottom.
                var pts = beam.Profile.Select((p, ix) => new Point((int)Math.Round((topRectangle.Left + 2) + ((dataCached.ProfileRange[ix] - minX) * xScale)),
                    (int)Math.Round(topRectangle.Bottom - 2 - ((p - minY) * yScale)))).ToArray();
                graphics.DrawLines(Color.Black, pts);
            }

            // The label order fixes the corners: beam 0 goes bottom right, 1 bottom left, 2 top
            // left and 3 top right.
            string[] labels = new[]
            {
                Measurements.Snr.ConvertToDisplayUnitAndFormatWithUnitName(snrs[0]),
                Measurements.Snr.ConvertToDisplayUnitAndFormatWithUnitName(snrs[1]),
                Measurements.Snr.ConvertToDisplayUnitAndFormatWithUnitName(snrs[2]),
                Measurements.Snr.ConvertToDisplayUnitAndFormatWithUnitName(snrs[3])
            };
            // Sizes are measured so that right-hand labels end LabelPadding from the frame's right
            // edge and bottom labels sit Padding plus LabelPadding above its bottom.
            var sizes = labels.Select(s => graphics.GdiGraphics.MeasureString(s, font)).ToArray();
            const float LabelPadding = 4;
            graphics.GdiGraphics.DrawString(labels[0], font, Brushes.Black, new PointF(Frame.Right - sizes[0].Width - LabelPadding, Frame.Bottom - Padding - sizes[0].Height - LabelPadding));
            graphics.GdiGraphics.DrawString(labels[1], font, Brushes.Black, new PointF(Frame.Left + LabelPadding, Frame.Bottom - Padding - sizes[1].Height - LabelPadding));
            graphics.GdiGraphics.DrawString(labels[2], font, Brushes.Black, new PointF(Frame.Left + LabelPadding, Frame.Top + Padding + LabelPadding));
            graphics.GdiGraphics.DrawString(labels[3], font, Brushes.Black, new PointF(Frame.Right - sizes[3].Width - LabelPadding, Frame.Top + Padding + LabelPadding));
        }
    }
}
