/*
 * Draws one vertical bar per station of the model's data file, placed by its location. The bar
 * shows either the station discharge or the X part of the mean velocity, in display units.
 * Rendering scales both axes from the data on each call. The value range always includes zero, so
 * bars grow up or down from a zero axis. The keypad handler moves the model's selected station and
 * asks for a redraw; other keys go to the action callback.
 */
using System;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;
using TalteVan.UI.FormsX;
using TalteVan.UI.SharedModels;
using TalteVan.UI.Tools;
using TalteVan.Units;

namespace TalteVan.UI.Controls
{
    /// <summary>
    /// One bar per station at its location: the station discharge, coloured by its share of the
    /// total against the file's caution and warning limits, or the mean velocity. Left and right
    /// select the previous or next station; other keys go to the action handler.
    /// </summary>
    public class DischargeStationsControl : Control, IFocusableControl
    {
        private readonly DischargeStationsControlChartType _chartType;
        private readonly IDataFileDisplayModel _model;
        private readonly Action<KeypadKey> _actionKeyPressed;
        private readonly Font _font = Fonts.GetFont(UIConstants.SmallFontSize);
        private bool _isFocused;

        /// <summary>
        /// The frame is fixed at (4, 2), 78 pixels tall and one labelled-control width wide.
        /// </summary>
        public DischargeStationsControl(DischargeStationsControlChartType chartType, IDataFileDisplayModel model, Action<KeypadKey> actionKeyPressed)
            : base(new Rectangle(4, 2, UIConstants.ControlWithLabelWidth, 78))
        {
            _chartType = chartType;
            _model = model;
            _actionKeyPressed = actionKeyPressed;
        }

        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                // Redraw is requested only on a real change.
                if (_isFocused == value) return;
                _isFocused = value;
                NotifyChanged();
            }
        }

        public bool CanReleaseFocus
        {
            get { return true; }
        }

        public void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            // Only key-down is handled, so key-up does not act a second time.
            if (state != KeypadKeyState.Down) return;
            var stations = _model.DataFile.Stations;
            if (key == KeypadKey.ArrowLeft || key == KeypadKey.ArrowRight)
            {
                if (stations.Count == 0) return;
                // The index is clamped to the list bounds. With five stations, Left on the first
                // one gives -1, which becomes 0, and Right on the last gives 5, which becomes 4.
                // If IndexOf gives -1, Right picks the first station and Left gives -2, which
                // becomes 0.
                var index = stations.IndexOf(_model.SelectedStation) + (key == KeypadKey.ArrowLeft ? -1 : 1);
                _model.SelectedStation = stations[Math.Max(0, Math.Min(stations.Count - 1, index))];
                NotifyChanged();
                return;
            }
            _actionKeyPressed(key);
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            var frame = new Rectangle(Frame.Left + offset.X, Frame.Top + offset.Y, Frame.Width, Frame.Height);
            var dataFile = _model.DataFile;
            var measurement = _chartType == DischargeStationsControlChartType.Discharge ? Measurements.Flow : Measurements.WaterSpeed;
            var textBrush = new SolidBrush(Theme.TextColor);
            graphics.GdiGraphics.DrawString(_chartType.Translate() + " (" + measurement.DisplayUnit.Abbreviation + ")", _font, textBrush, frame.Left + 2, frame.Top);
            if (_isFocused)
                graphics.GdiGraphics.DrawRectangle(new Pen(Theme.FocusColor, UIConstants.SelectionLineWidth), frame);

            var stations = dataFile.Stations;
            // The plot area is the frame below the title line, inset 4 pixels on every side.
            var plot = Rectangle.Inflate(new Rectangle(frame.Left, frame.Top + _font.Height, frame.Width, frame.Height - _font.Height), -4, -4);
            // With no stations only the title and the focus frame are drawn.
            if (stations.Count == 0) return;

            // NaN values are kept in values so their indexes still match stations, but they are
            // left out of the range.
            var values = stations.Select(s => measurement.ConvertToDisplayUnit(Value(s))).ToArray();
            var drawn = values.Where(v => !double.IsNaN(v)).ToArray();
            // The range is stretched to include zero. Values 2 and 5 give min 0 and max 5; values
            // -3 and -1 give min -3 and max 0.
            var max = Math.Max(0, drawn.DefaultIfEmpty(0).Max());
            var min = Math.Min(0, drawn.DefaultIfEmpty(0).Min());
            // When max equals min, for example all values zero or none drawable, a span of 1
            // avoids dividing by zero.
            if (max == min) max = min + 1;
            var minLocation = stations.Min(s => s.Location);
            // With one station, or all stations at the same location, the tiny span keeps the
            // division finite and every bar lands at plot.Left.
            var locationSpan = Math.Max(stations.Max(s => s.Location) - minLocation, 1e-9);
            // min maps to plot.Bottom and max to plot.Top. With Bottom 70, Height 60, min 0 and
            // max 5, a value of 2.5 gives 70 - 30 = 40.
            Func<double, int> toY = v => plot.Bottom - (int)Math.Round((v - min) * plot.Height / (max - min));
            var zeroY = toY(0);
            graphics.DrawLine(Theme.ChartAxisColor, plot.Left, zeroY, plot.Right, zeroY);

            for (int i = 0; i < stations.Count; i++)
            {
                var x = plot.Left + (int)Math.Round((stations[i].Location - minLocation) * plot.Width / locationSpan);
                // The selection line is drawn before the NaN check, so a selected station with no
                // value is still marked.
                if (stations[i] == _model.SelectedStation)
                    graphics.DrawLine(Theme.TextColor, x, plot.Top, x, plot.Bottom);
                if (double.IsNaN(values[i])) continue;
                var y = toY(values[i]);
                // The bar is 5 pixels wide, centred on x, and runs between the zero axis and y,
                // with at least 1 pixel of height so that zero values still show.
                graphics.GdiGraphics.FillRectangle(new SolidBrush(BarColor(stations[i], dataFile)), x - 2, Math.Min(y, zeroY), 5, Math.Max(1, Math.Abs(zeroY - y)));
            }
        }

        private double Value(Station station)
        {
            return _chartType == DischargeStationsControlChartType.Discharge
                ? station.Calculations.Discharge
                : station.Calculations.MeanVelocityInVertical.X;
        }

        private Color BarColor(Station station, DataFile dataFile)
        {
            if (station.StationType == StationType.Ice)
                return Theme.StationIceColor;
            if (_chartType != DischargeStationsControlChartType.Discharge)
                return Theme.ChartVariableColors[0];
            // The absolute value lets negative shares be graded too. With a warning limit of 0.10,
            // a fraction of -0.12 gives 0.12, which takes the bad colour. The warning limit is
            // checked before the caution limit.
            var fraction = Math.Abs(station.Calculations.FractionOfTotalDischarge);
            var discharge = dataFile.Configuration.Discharge;
            return fraction >= discharge.MaxStationDischargeForWarning ? Theme.StationDischargePercentBadColor
                : fraction >= discharge.MaxStationDischargeForCaution ? Theme.StationDischargePercentMediumColor
                : Theme.StationDischargePercentGoodColor;
        }
    }
}
