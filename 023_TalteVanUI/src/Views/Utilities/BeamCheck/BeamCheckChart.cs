/*
 * Draws a line chart in a fixed 320 by 160 control: arrowed axes, dashed labelled grid lines, an X
 * caption, a cached rotated Y caption and one polyline per variable. Until SetData supplies data,
 * a centered starting message is shown. Digit keys pick visible lines through a
 * VisibleChartElementsManager, and Select runs the constructor's callback.
 */
namespace TalteVan.UI.Views.Utilities.BeamCheck
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Linq;

    using TalteVan.Framework.Device;
    using TalteVan.Framework.Utilities;
    using TalteVan.Localization;
    using TalteVan.UI.Appearance;
    using TalteVan.UI.Controls;
    using TalteVan.UI.FormsX;
    using TalteVan.UI.Tools;

    public class BeamCheckChart : Control, IFocusableControl
    {
        /// <summary>
        /// FontSize also positions the vertical label and sizes its bitmap, so changing it moves
        /// that caption.
        /// </summary>
        private const int FontSize = 10;
        private readonly Font _font = Fonts.GetFont(FontSize);
        private readonly Font _numbersFont = Fonts.GetFont(8);
        private readonly VisibleChartElementsManager _lineVisibility;
        private ChartDisplayData _data;
        private String _verticalLabel;
        private Bitmap _verticalLabelImage;
        private Boolean _isFocused = false;
        private readonly Action _selectButtonPressed;

        public BeamCheckChart(Action selectButtonPressed)
            : base(new Rectangle(0, 39, 320, 160))
        {
            this._selectButtonPressed = selectButtonPressed;
            // The manager calls this count lambda when it needs it, so the count follows the
            // current data and is 0 before any data is set.
            this._lineVisibility = new VisibleChartElementsManager(() => this._data == null ? 0 : this._data.Variables.Length);
        }

        public Boolean IsFocused
        {
            get { return _isFocused; }
            set
            {
                if (_isFocused != value)
                {
                    _isFocused = value;
                    NotifyChanged();
                }
            }
        }

        public Boolean CanReleaseFocus
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Handle keypad input.
        /// </summary>
        public void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            if (state != KeypadKeyState.Down)
            {
                return;
            }

            if (key == KeypadKey.Select)
            {
                this._selectButtonPressed();
            }
            else if (key >= KeypadKey.Numeric0 && key <= KeypadKey.Numeric9)
            {
                // Relies on the digit keys being consecutive in the enum: Numeric1 gives index 0,
                // Numeric9 gives 8 and Numeric0 gives -1.
                this._lineVisibility.VisibleElement = key - KeypadKey.Numeric1;
                NotifyChanged();
            }
        }

        public void SetData(ChartDisplayData data)
        {
            this._data = data;
            // An unfocused chart stores the data without asking for a redraw, so the data appears
            // at the next render triggered elsewhere.
            if (_isFocused == true)
            {
                NotifyChanged();
            }
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (IsVisible == false)
            {
                return;
            }

            var position = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);
            var brush = new SolidBrush(Theme.TextColor);

            if (this._data == null)
            {
                graphics.GdiGraphics.DrawString(Lang.HH_Other_Starting, this._font, brush, new RectangleF(position.X, position.Y, Frame.Width, Frame.Height), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                return;
            }

            // With zero offset and the default frame, xZero is 22, yZero is 179, xLength is 320 -
            // 22 - 30 = 268 and yLength is 179 - 39 - 21 = 119, leaving margins for labels and
            // arrowheads.
            var yTop = position.Y;
            var xZero = position.X + 22;
            var yZero = position.Y + Frame.Height - 20;
            var xLength = Frame.Width - xZero - 30;
            var yLength = yZero - yTop - 21;

            // Axes
            graphics.DrawLine(Theme.ChartAxisColor, xZero, yZero, xZero + xLength, yZero);
            graphics.DrawLine(Theme.ChartAxisColor, xZero + xLength, yZero, xZero + xLength - 3, yZero - 3);
            graphics.DrawLine(Theme.ChartAxisColor, xZero + xLength, yZero, xZero + xLength - 3, yZero + 3);
            graphics.DrawLine(Theme.ChartAxisColor, xZero, yZero, xZero, yZero - yLength);
            graphics.DrawLine(Theme.ChartAxisColor, xZero, yZero - yLength, xZero - 3, yZero - yLength + 3);
            graphics.DrawLine(Theme.ChartAxisColor, xZero, yZero - yLength, xZero + 3, yZero - yLength + 3);

            // Pixels per data unit. A value v maps to xZero + (v - MinX) * multiplierX, while Y is
            // subtracted from yZero because screen Y grows downward.
            var multiplierX = xLength / (this._data.MaxX - this._data.MinX);
            var multiplierY = yLength / (this._data.MaxY - this._data.MinY);

            // Grid lines
            var dashedPen = new Pen(Theme.ChartGridlinesColor) { DashStyle = DashStyle.Dash };
            foreach (var xValue in this._data.XGridLines)
            {
                var value = (double)xValue;
                var xValue2 = xZero + (int)((value - this._data.MinX) * multiplierX);
                // X grid lines stop 6 pixels short of the axis top to clear the arrowhead, and
                // their values are written 8 pixels above it.
                graphics.GdiGraphics.DrawLine(dashedPen, xValue2, yZero - 2, xValue2, yZero - yLength + 6);
                UIUtilities.DrawCenteredString(graphics.GdiGraphics, value.ToString(NumberFormatInfo.InvariantInfo), this._numbersFont, brush, new Point(xValue2, yZero - yLength - 8));
            }

            foreach (var yValue in this._data.YGridLines)
            {
                var value = (double)yValue;
                var yValue2 = yZero - (int)((value - this._data.MinY) * multiplierY);
                graphics.GdiGraphics.DrawLine(dashedPen, xZero + 2, yValue2, xZero + xLength - 6, yValue2);
                UIUtilities.DrawCenteredString(graphics.GdiGraphics, value.ToString(NumberFormatInfo.InvariantInfo), this._numbersFont, brush, new Point(xZero + xLength + 12, yValue2));
            }

            // Labels
            UIUtilities.DrawCenteredString(graphics.GdiGraphics, this._data.XLabel, this._font, brush, new Point(position.X + Frame.Width / 2, position.Y + Frame.Height - 8));
            // String inequality compares text, so the bitmap is rebuilt only when the caption
            // changes. A null YLabel on the first render never builds it, and nothing is drawn.
            if (this._verticalLabel != this._data.YLabel)
            {
                this._verticalLabel = this._data.YLabel;
                this._verticalLabelImage = Fonts.GetVerticalLabel(this._verticalLabel, FontSize, FontStyle.Regular, Theme.TextColor, Theme.Background);
            }

            if (_verticalLabelImage != null)
            {
                graphics.GdiGraphics.DrawImage(this._verticalLabelImage, position.X + FontSize - this._verticalLabelImage.Width / 2, position.Y + Frame.Height / 2 - this._verticalLabelImage.Height / 2);
            }

            // Lines
            for (var lineIndex = 0; lineIndex < this._data.Variables.Length; lineIndex++)
            {
                var line = this._data.Variables[lineIndex];
                // Hidden lines are skipped but keep their index, so each digit key always
                // addresses the same variable.
                if (this._lineVisibility.IsElementVisible(lineIndex) == true)
                {
                    var chartLines = line.Points.Select(p => new Point(xZero + (int)((p.X - this._data.MinX) * multiplierX), yZero - (int)((p.Y - this._data.MinY) * multiplierY))).ToArray();
                    graphics.DrawLines(line.Color, chartLines);
                }
            }
        }
    }
}
