/*
 * Draws a probe-depth indicator in a fixed frame, in one of three forms. It can show a
 * pressure-sensor reading placed relative to a target depth, a telescoping wading rod with its
 * reading marked, or another rod type with separate whole and tenths markers. Pressure mode starts
 * on when FrameworkSettings.UsePressureSensor is set, and only then can the Red key toggle between
 * pressure and rod drawing. Setting CurrentDepth or toggling calls NotifyChanged. RenderToGraphics
 * rereads the fields and the app settings on every draw, so settings changes show up on the next
 * render.
 */
using System;
using System.Drawing;
using System.Globalization;
using TalteVan.Framework;
using TalteVan.Framework.Device;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.Units;

namespace TalteVan.UI.Views.DataCollection.PointMeasurement
{
	public class ProbeDepthControl : Control, IFocusableControl
	{
		private readonly double _wadingRodNumberToDisplayInDisplayUnits;
		/// <summary>
		/// Kept in the stored depth unit and converted for display only through FormatDepthFixed;
		/// the delta thresholds in RenderToGraphics compare against it directly.
		/// </summary>
		private readonly double _desiredInstrumentDepth;
		private readonly Boolean _canSwitchModes;
		private Boolean _isInPressureSensorMode;
		/// <summary>
		/// Rendered once in the constructor from the target depth with its unit; it is not rebuilt
		/// if display units or fonts change later.
		/// </summary>
		private readonly Bitmap _verticalLabelImage;

		/// <summary>
		/// NaN means no reading yet; pressure mode then draws only the frame and divider.
		/// </summary>
		private Double _currentDepth = Double.NaN;

		public ProbeDepthControl(double wadingRodNuberToDisplayInDisplayUnits, double desiredInstrumentDepth)
			: base(new Rectangle(3, 41, 97, 158))
		{
			_wadingRodNumberToDisplayInDisplayUnits = wadingRodNuberToDisplayInDisplayUnits;
			_desiredInstrumentDepth = desiredInstrumentDepth;

			_canSwitchModes = FrameworkSettings.UsePressureSensor;
			_isInPressureSensorMode = FrameworkSettings.UsePressureSensor;

			_verticalLabelImage = Fonts.GetVerticalLabel(FormatDepthFixed(_desiredInstrumentDepth, true), AppSettings.FontSize, FontStyle.Regular, Theme.TextColor, Theme.Background);
		}

		public Double CurrentDepth
		{
			get { return _currentDepth; }
			set
			{
				// Equal values skip the redraw, but NaN never equals NaN, so assigning NaN again
				// still calls NotifyChanged.
				if (_currentDepth == value) return;
				_currentDepth = value;
				NotifyChanged();
			}
		}

		public override void RenderToGraphics(GraphicsX graphics, Point offset)
		{
			if (!IsVisible) return;

			Point p = new Point(offset.X + Frame.Left, offset.Y + Frame.Top);

			Font f = Fonts.GetFont();
			Color textColor = Theme.TextColor;

			//main box
			graphics.GdiGraphics.DrawRectangle(new Pen(Theme.MainColor), p.X, p.Y, Frame.Width, Frame.Height);

			if (_isInPressureSensorMode)
			{
				// The label area is the label width plus 10 px for the target triangle plus 1 px
				// for the divider line.
				Int32 indicatorVerticalLabelAreaWidth = _verticalLabelImage.Width + 10 + 1;
				Int32 indicatorVerticalLabelAreaLeft = p.X + Frame.Width - indicatorVerticalLabelAreaWidth;

				graphics.DrawLine(Theme.MainColor, indicatorVerticalLabelAreaLeft, p.Y, indicatorVerticalLabelAreaLeft, p.Y + Frame.Height);

				if (!Double.IsNaN(_currentDepth))
				{
					String depthString = FormatDepthFixed(_currentDepth, false);
					SizeF depthSize = graphics.GdiGraphics.MeasureString(depthString, f);

					Int32 middle = p.Y + Frame.Height / 2;

					Double delta = Math.Abs(_currentDepth - _desiredInstrumentDepth);
					// Example: delta 0.01 is not below 0.005 but is below 0.02, so the medium
					// colour is chosen.
					Color indicatorColor = delta < 0.005 ? Theme.IndicatorsGoodColor : delta < 0.02 ? Theme.IndicatorsMediumColor : Theme.IndicatorsBadColor;

					Double depthYOffset;
					// This keeps the reading's box at least 4 px inside the frame at its furthest
					// position: the half-height of the text plus this offset never exceeds half
					// the frame height minus 4.
					Single maxDistanceFromMiddle = (Frame.Height - depthSize.Height - 8f) / 2f;
					//0.000 - 0.005
					//2px
					Int32 minDistanceFromMiddle = 2;
					//0.005 - 0.02
					//3px
					Int32 baseDistanceFromMiddle = 5;
					//0.02 - 0.50
					//rest

					if (delta < 0.005)
					{
						// The offset grows piecewise-linearly with delta, so small errors stay
						// visible. Example: delta 0.0025 gives 1 px.
						depthYOffset = delta * minDistanceFromMiddle / 0.005;
					}
					else if (delta < 0.02)
					{
						// Example: delta 0.0125 gives 2 + 0.0075 × 3 / 0.015 = 3.5 px.
						depthYOffset = minDistanceFromMiddle + (delta - 0.005) * (baseDistanceFromMiddle - minDistanceFromMiddle) / (0.02 - 0.005);
					}
					else if (delta < 0.50)
					{
						// Example: delta 0.26 lands halfway between 5 px and the maximum offset.
						depthYOffset = baseDistanceFromMiddle + (delta - 0.02) * (maxDistanceFromMiddle - baseDistanceFromMiddle) / (0.50 - 0.02);
					}
					else
					{
						depthYOffset = maxDistanceFromMiddle;
					}

					Int32 depthY;
					// A reading shallower than the target is drawn above the middle, and a deeper
					// one below it.
					if (_currentDepth < _desiredInstrumentDepth)
					{
						depthY = middle - (Int32)Math.Round(depthYOffset);
					}
					else
					{
						depthY = middle + (Int32)Math.Round(depthYOffset);
					}

					graphics.GdiGraphics.DrawImage(_verticalLabelImage,
						indicatorVerticalLabelAreaLeft + 1 + 10 + (indicatorVerticalLabelAreaWidth - 10 - 1) / 2 - _verticalLabelImage.Width / 2,
						middle - _verticalLabelImage.Height / 2);

					// Each triangle is drawn as columns of growing height with its tip on the
					// divider. This one sits to the right at the middle for the target, and the
					// next one sits to the left at the reading, so the tips meet when delta is
					// zero.
					graphics.DrawLine(indicatorColor, indicatorVerticalLabelAreaLeft + 1, middle, indicatorVerticalLabelAreaLeft + 2, middle);
					for (Int32 i = 0; i < 10; i++)
					{
						graphics.DrawLine(indicatorColor, indicatorVerticalLabelAreaLeft + 1 + i, middle - i, indicatorVerticalLabelAreaLeft + 1 + i, middle + i);
					}
					graphics.DrawLine(indicatorColor, indicatorVerticalLabelAreaLeft - 1, depthY, indicatorVerticalLabelAreaLeft - 2, depthY);
					for (Int32 i = 0; i < 10; i++)
					{
						graphics.DrawLine(indicatorColor, indicatorVerticalLabelAreaLeft - 1 - i, depthY - i, indicatorVerticalLabelAreaLeft - 1 - i, depthY + i);
					}

					// Centres the reading text in the space left of the divider and its triangle.
					Int32 depthTextCenterX = p.X + (Frame.Width - indicatorVerticalLabelAreaWidth - 10 - 1) / 2 + 1;
					UIUtilities.DrawCenteredString(graphics.GdiGraphics, depthString, f, new SolidBrush(Theme.TextColor), new Point(depthTextCenterX, depthY));
					graphics.GdiGraphics.DrawRectangle(new Pen(indicatorColor), depthTextCenterX - (Int32)depthSize.Width / 2, depthY - (Int32)depthSize.Height / 2, (Int32)depthSize.Width, (Int32)depthSize.Height);
				}
				// Pressure mode never falls through to the rod drawing.
				return;
			}

			if (AppSettings.WadingRod == WadingRod.Unknown)
			{
				graphics.GdiGraphics.DrawString(Lang.HH_DataCollection_PointMeasurement_DepthControl_UnknownWadingRod, f, new SolidBrush(Theme.TextColor),
					new Rectangle(p.X, p.Y, Frame.Width, Frame.Height), new StringFormat { Alignment = StringAlignment.Center });
				return;
			}

			if (AppSettings.WadingRod == WadingRod.Telescoping || AppSettings.WadingRod == WadingRod.Telescoping4m)
			{
				Int32 dividerX = p.X + 57;
				Point rodZero = new Point(dividerX, p.Y + Frame.Height - 16 - 10); //-16 for handle, -10 for margin
				// English units are scaled by 10 so that one tick is a tenth of the displayed
				// unit. Only the fractional part of the scaled number moves the marker, over 110
				// px (ten 11 px ticks), so it wraps at each whole scaled unit. Example: English
				// 0.35 scales to 3.5, whose fraction 0.5 puts the marker 55 px above rodZero.
				Int32 unit = AppSettings.Units == UnitType.English ? 10 : 1;
				// ReSharper disable once PossibleLossOfFraction
				Int32 yOffset = (Int32)Math.Round(rodZero.Y - (110.0 * (_wadingRodNumberToDisplayInDisplayUnits * unit - Math.Floor(_wadingRodNumberToDisplayInDisplayUnits * unit))));

				if (AppSettings.WadingRod == WadingRod.Telescoping4m)
				{
					// On the 4 m rod, the area from the marker down to the frame bottom is filled
					// with the water colour.
					graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.WadingRodWaterLevel), p.X + 1, yOffset, Frame.Width - 1, p.Y + Frame.Height - yOffset);
				}

				graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.WadingRodCircularRodColor),
					dividerX, p.Y + 8, 20, Frame.Height - 16);

				// Ticks are 11 px apart from 5 below zero to 15 above. Every tenth one (i = 0 and
				// 10) is drawn 10 px long and the rest 5 px, and ticks within 10 px of the top or
				// bottom edge are skipped.
				for (Int32 i = -5; i <= 15; i++)
				{
					Int32 y = rodZero.Y - i * 11;
					if (y > p.Y + Frame.Height - 8 - 2 || y < p.Y + 8 + 2) continue;
					graphics.DrawLine(Theme.Background,
						rodZero.X + 1, rodZero.Y - i * 11, rodZero.X + (i % 10 == 0 ? 10 : 5), rodZero.Y - i * 11);
				}

				graphics.DrawLine(textColor, dividerX - 12, yOffset, dividerX - 4, yOffset);
				graphics.DrawLine(textColor, dividerX - 4, yOffset, dividerX - 7, yOffset - 3);
				graphics.DrawLine(textColor, dividerX - 4, yOffset, dividerX - 7, yOffset + 3);
				// The rod number is printed with invariant formatting and up to two decimals,
				// right-aligned to end 16 px left of the rod.
				graphics.GdiGraphics.DrawString(_wadingRodNumberToDisplayInDisplayUnits.ToString("0.##", NumberFormatInfo.InvariantInfo), f, new SolidBrush(textColor),
					dividerX - 16, yOffset, new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center });
				return;
			}

			Int32 handleAreaLeft = p.X + 27;
			Int32 rightAreaLeft = handleAreaLeft + 12 + 8;
			Int32 rightAreaWidth = p.X + Frame.Width - rightAreaLeft - 8;

			//wading rod
			graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.WadingRodCircularRodColor), handleAreaLeft, p.Y + 8, 12, Frame.Height - 16);

			//handle
			SolidBrush handleBrush = new SolidBrush(Theme.WadingRodHandleColor);
			graphics.GdiGraphics.FillRectangle(handleBrush, handleAreaLeft - 8 + 2, p.Y + Frame.Height - 8 - 13, p.X + Frame.Width - handleAreaLeft - 2, 13);
			graphics.GdiGraphics.FillRectangle(handleBrush, rightAreaLeft, p.Y + 8, rightAreaWidth, Frame.Height - 16);

			Color handleTextColor = Theme.WadingRodHandleTextColor;
			SolidBrush handleTextBrush = new SolidBrush(handleTextColor);

			//numbers
			Point zero = new Point(rightAreaLeft + 1, p.Y + 129);
			// Eleven ticks, 11 px apart, span 110 px upward from zero.Y at p.Y + 129.
			for (Int32 i = 0; i <= 10; i++)
			{
				Int32 y = zero.Y - i * 11;
				graphics.DrawLine(handleTextColor, zero.X, y, zero.X + 5, y);
			}

			//dynamic number
			Double dynamicNumber = (_wadingRodNumberToDisplayInDisplayUnits - Math.Floor(_wadingRodNumberToDisplayInDisplayUnits)) * 10;
			Int32 dynamicNumberYOffset = zero.Y - (Int32)Math.Round(dynamicNumber * 11);
			String dynamicText = dynamicNumber.ToString("0.#", NumberFormatInfo.InvariantInfo);
			// The text moves 4 px left for fonts larger than size 10 so it fits beside the ticks.
			graphics.GdiGraphics.DrawString(dynamicText, f, handleTextBrush, zero.X + 21 - (f.Size > 10 ? 4 : 0), dynamicNumberYOffset, new StringFormat { LineAlignment = StringAlignment.Center });
			graphics.DrawLine(handleTextColor, zero.X + 5 + 4, dynamicNumberYOffset, zero.X + 18, dynamicNumberYOffset);
			graphics.DrawLine(handleTextColor, zero.X + 5 + 4, dynamicNumberYOffset, zero.X + 5 + 7, dynamicNumberYOffset - 3);
			graphics.DrawLine(handleTextColor, zero.X + 5 + 4, dynamicNumberYOffset, zero.X + 5 + 7, dynamicNumberYOffset + 3);

			//constant number
			Int32 constantNumber = (Int32)Math.Floor(_wadingRodNumberToDisplayInDisplayUnits);
			Int32 constantNumberYOffset = dynamicNumberYOffset;
			String constantText = constantNumber.ToString(NumberFormatInfo.InvariantInfo);
			// The whole-unit part (2 for 2.37) is marked across the rod by a line in the
			// background colour, at the same height as the tenths marker.
			graphics.DrawLine(Theme.Background, handleAreaLeft, constantNumberYOffset, handleAreaLeft + 12, constantNumberYOffset);

			// The number is right-aligned, so for two or more digits the anchor is moved 2 px
			// right, along with the start of its arrow.
			Int32 additionalMarginX = constantText.Length < 2 ? 0 : 2;
			graphics.GdiGraphics.DrawString(constantText, f, new SolidBrush(textColor), p.X + 16 + additionalMarginX, dynamicNumberYOffset, new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center });

			graphics.DrawLine(textColor, p.X + 15 + additionalMarginX, dynamicNumberYOffset, p.X + 23, dynamicNumberYOffset);
			graphics.DrawLine(textColor, p.X + 23, dynamicNumberYOffset, p.X + 20, dynamicNumberYOffset - 3);
			graphics.DrawLine(textColor, p.X + 23, dynamicNumberYOffset, p.X + 20, dynamicNumberYOffset + 3);
		}

		public Boolean IsFocused { get; set; }

		public Boolean CanReleaseFocus
		{
			// The control never holds focus back; any focus change is allowed.
			get { return true; }
		}

		public void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
		{
			// Only the Red key with state None toggles the mode; any other key or state is
			// ignored.
			if (key != KeypadKey.Red || state != KeypadKeyState.None) return;
			if (!_canSwitchModes) return;

			_isInPressureSensorMode = !_isInPressureSensorMode;
			NotifyChanged();
		}

		/// <summary>
		/// Converts a stored depth to the display unit and formats it with exactly DisplayDecimals
		/// digits ("F3" when that value is 3), using the current culture's separator. The rod
		/// numbers in RenderToGraphics use the invariant format instead. When includeUnits is true,
		/// the unit abbreviation is added after a space.
		/// </summary>
		private static string FormatDepthFixed(double depth, bool includeUnits)
		{
			var convert = Measurements.Depth.ConvertToDisplayUnit(depth);

			var result = convert.ToString("F" + 
				     Measurements.Depth.DisplayDecimals.ToString(NumberFormatInfo.InvariantInfo)
				, Globals.GlobalConstants.CurrentCulture);
			if (includeUnits)
			{
				result += " " + Measurements.Depth.DisplayUnit.Abbreviation;
			}
			return result;
		}
	}
}
