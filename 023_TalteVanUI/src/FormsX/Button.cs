/*
 * Draws a themed button with rounded corners and turns keypad input into a Click event.
 * HandleKeypadKey responds to Select or to the button's digit shortcut. A press sets the private
 * IsPressed flag and a release clears it, and the setter raises Click only on the change from
 * pressed to released. Every state change redraws through NotifyChanged. RenderToGraphics reads
 * the pressed, focused and enabled flags to choose colours, then paints the body, the text
 * (shortened if needed), the shortcut digit, an optional direction arrow and an optional icon to
 * the left of the text.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Button pressed with its own shortcut key or Select. Click fires when the key is released, not
    /// when it is pressed.
    /// </summary>
    public class Button : Control, IFocusableControl
    {
	    /// <summary>
	    /// Soft-button overload: the button sits on the soft-button row with no shortcut key.
	    /// </summary>
	    public Button(string text, ButtonType buttonType, EventHandler click) : this(text, buttonType, UIConstants.SoftButtonsY, KeypadKey.Undefined, null, click) {}
        public Button(string text, ButtonType buttonType, Bitmap icon, EventHandler click) : this(text, buttonType, UIConstants.SoftButtonsY, KeypadKey.Undefined, icon, click) {}

        public Button(string text, ButtonType buttonType, int centerY, KeypadKey shortcutKey, EventHandler click) : this(text, buttonType, centerY, shortcutKey, null, click) {}
        /// <summary>
        /// The caller picks only the vertical centre; the horizontal centre and the size come from
        /// ButtonType.DefaultCenterX and DefaultSize.
        /// </summary>
        public Button(string text, ButtonType buttonType, int centerY, KeypadKey shortcutKey, Bitmap icon, EventHandler click) : this(text, buttonType, new Point(buttonType.DefaultCenterX(), centerY), buttonType.DefaultSize(), icon, shortcutKey, click) {}

		private bool _isEnabled = true;
        /// <summary>
        /// Converts the centre point into a frame. For example, centre (120, 300) with size 100×30
        /// gives a rectangle at (70, 285) that is 100 wide and 30 high; integer halving drops the
        /// remainder for odd sizes.
        /// </summary>
        public Button(string text, ButtonType buttonType, Point center, Size size, Bitmap icon, KeypadKey shortcutKey, EventHandler click) : base(new Rectangle(center.X - size.Width/2, center.Y - size.Height/2, size.Width, size.Height))
		{
			ButtonType = buttonType;
            this._icon = icon;
			// Only Numeric0 through Numeric9 are kept as shortcuts; any other key means no
			// shortcut.
			ShortcutKey = (int) shortcutKey >= (int) KeypadKey.Numeric0 && (int) shortcutKey <= (int) KeypadKey.Numeric9 ? shortcutKey : KeypadKey.Undefined;

			// This handler is raised when the key is released, from the IsPressed setter.
			Click += click;

			_text = text;
            _font = Fonts.GetFont(FontStyle.Bold);
		}

        public ButtonType ButtonType { get; private set; }

		private string _text;
		public string Text
		{
			get { return _text; }
			set
			{
				if(_text == value)
				{
					return;
				}

				_text = value;
				NotifyChanged();
			}
		}

		private readonly Font _font;
	    private readonly Bitmap _icon;

	    private bool _isPressed;
        /// <summary>
        /// Setter-only, and the only place Click is raised. Because equal values return early, a
        /// release that follows no accepted press changes nothing and fires no Click.
        /// </summary>
        private bool IsPressed 
		{ 
			set
			{
				if(_isPressed == value)
				{
					return;
				}

				_isPressed = value;
				NotifyChanged();

				// Fires only on the change from pressed to released, so holding the key down does
				// not click.
				if (!_isPressed)
				{
					Click(this, new EventArgs());
				}
			}
		}

	    private bool _isFocused;
        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                if (_isFocused == value)
                {
                    return;
                }

                _isFocused = value;
                NotifyChanged();
            }
        }

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set
			{
				if(_isEnabled == value)
				{
					return;
				}

				_isEnabled = value;
				NotifyChanged();
			}
		}

        #region IFocusableControl Members

        /// <summary>
        /// Always true, so focus can always move away from a button.
        /// </summary>
        public bool CanReleaseFocus
        {
            get { return true; }
        }

        #endregion

        public event EventHandler Click;
        public KeypadKey ShortcutKey { get; private set; }

        public void HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
			if (key == KeypadKey.Select || key == ShortcutKey)
            {
                bool isPressed = state == KeypadKeyState.Down;
				// Presses are refused while the button is disabled or hidden, but releases always
				// get through. A button disabled while its key is held therefore still clicks when
				// the key comes up.
				if (isPressed && (!_isEnabled || !IsVisible))
				{
					return;
				}
                IsPressed = isPressed;
            }
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
	        if (!IsVisible)
	        {
		        return;
	        }

            Point frameLocation = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);
            // The body is inset by ButtonMargin on each side and by 3 pixels at top and bottom, so
            // a frame 30 high gives a body 24 high.
            int innerWidth = Frame.Width - UIConstants.ButtonMargin*2;
            int innerHeight = Frame.Height - 3*2;
            var barLocation = new Point(frameLocation.X + UIConstants.ButtonMargin, frameLocation.Y + 3);

            // Disabled takes precedence over every other state; otherwise focus and press together
            // select one of four colours.
            Color backgroundColor = !IsEnabled ? Theme.DisabledButtonColor : _isFocused ? _isPressed ? Theme.ButtonFocusedPressedColor : Theme.ButtonFocusedColor : _isPressed ? Theme.ButtonPressedColor : Theme.ButtonColor;

            // Draw round rectangle
            graphics.GdiGraphics.FillRectangle(new SolidBrush(backgroundColor), barLocation.X + 2, barLocation.Y + 1, innerWidth - 2 * 2, innerHeight - 1 * 2);
            // The fill above is inset 2 pixels at the sides and 1 at top and bottom. These six
            // lines add the top and bottom rows inset 4, the columns at 1 and innerWidth-2 inset
            // 2, and the outermost columns inset 4, which gives stepped rounded corners.
            graphics.DrawLine(backgroundColor, barLocation.X + 4, barLocation.Y, barLocation.X + innerWidth - 4 - 1, barLocation.Y);
            graphics.DrawLine(backgroundColor, barLocation.X + 4, barLocation.Y + innerHeight - 1, barLocation.X + innerWidth - 4 - 1, barLocation.Y + innerHeight - 1);
            graphics.DrawLine(backgroundColor, barLocation.X + 1, barLocation.Y + 2, barLocation.X + 1, barLocation.Y + innerHeight - 2 - 1);
            graphics.DrawLine(backgroundColor, barLocation.X + innerWidth - 2, barLocation.Y + 2, barLocation.X + innerWidth - 2, barLocation.Y + innerHeight - 2 - 1);
            graphics.DrawLine(backgroundColor, barLocation.X, barLocation.Y + 4, barLocation.X, barLocation.Y + innerHeight - 4 - 1);
            graphics.DrawLine(backgroundColor, barLocation.X + innerWidth - 1, barLocation.Y + 4, barLocation.X + innerWidth - 1, barLocation.Y + innerHeight - 4 - 1);

            // Width left for text once the icon and its 7-pixel gap are taken out.
            int maxTextWidth = innerWidth - (_icon == null ? 0 : _icon.Width + 7);
            string computedText = _text;

			// Calculate text dimensions
			SizeF textSize = graphics.GdiGraphics.MeasureString(computedText, _font);

            // If text doesn't fit, shorten it
            if (Frame.Width <= UIConstants.SoftButtonWidth)
            {
                // Shortening applies only to buttons no wider than a soft button. Each pass drops
                // two characters and appends an ellipsis; after the first pass one of the two
                // dropped is the previous ellipsis. For example, 'Settings' becomes 'Settin…',
                // then 'Setti…', continuing until the text fits or only two characters remain.
                while (textSize.Width > maxTextWidth && computedText.Length > 2)
                {
                    computedText = computedText.Substring(0, computedText.Length - 2) + '…';
                    textSize = graphics.GdiGraphics.MeasureString(computedText, _font);
                }
            }

            // Draw text
            int textX = barLocation.X + (int) ((innerWidth - textSize.Width)/2f + (_icon == null ? 0 : (_icon.Width + 7)/2));
            // The text and the arrow share this brush; only focus changes its colour, not the
            // pressed or disabled state.
            var textBrush = new SolidBrush(_isFocused ? Theme.ButtonFocusedTextColor : Theme.ButtonTextColor);
            // textX centres the text in the body and shifts it right by half of the icon width
            // plus gap. For a body of 100, text of 40 and icon of 16 this gives 30 + 23/2 = 41
            // pixels from the body's left edge.
            graphics.GdiGraphics.DrawString(computedText, _font, textBrush, textX,
                                            barLocation.Y + (innerHeight - textSize.Height)/2f);

            // Draw keypad shortcut
            if (ShortcutKey != KeypadKey.Undefined)
            {
                // The digit shown is the key's offset from Numeric0, e.g. Numeric3 shows
                // "3".
                string shortcutText = ((int) ShortcutKey - (int) KeypadKey.Numeric0).ToString(CultureInfo.InvariantCulture);
	            Font shortcutFont = _font;
                SizeF shortcutSize = graphics.GdiGraphics.MeasureString(shortcutText, shortcutFont);
                // The digit uses the button font, starts ButtonMargin into the body and is centred
                // vertically. Its colour is derived from the background with
                // WithFactorValue(0.65).
                graphics.GdiGraphics.DrawString(shortcutText, shortcutFont, new SolidBrush(backgroundColor.WithFactorValue(0.65)), barLocation.X + UIConstants.ButtonMargin, barLocation.Y + (innerHeight - shortcutSize.Height)/2f);
            }

            // Draw arrow
            if (ButtonType == ButtonType.LargeWithArrow || ButtonType == ButtonType.SoftLeftWithArrow || ButtonType == ButtonType.SoftRightWithArrow)
            {
                // For SoftLeftWithArrow the tip sits ButtonArrowWidth in from the left edge and
                // the base lies ButtonArrowHeight to its right, so the triangle points left. The
                // other two types mirror this at the right edge and point right. The triangle is
                // 2×ButtonArrowHeight tall.
                int arrowBackX = ButtonType == ButtonType.SoftLeftWithArrow ? barLocation.X + UIConstants.ButtonArrowWidth : barLocation.X + innerWidth - UIConstants.ButtonArrowWidth;
                int arrowFrontX = ButtonType == ButtonType.SoftLeftWithArrow ? arrowBackX + UIConstants.ButtonArrowHeight : arrowBackX - UIConstants.ButtonArrowHeight;
                int arrowY = barLocation.Y + innerHeight/2;

                graphics.GdiGraphics.FillPolygon(textBrush, new[]
                                                                {
                                                                    new Point(arrowBackX, arrowY),
                                                                    new Point(arrowFrontX, arrowY - UIConstants.ButtonArrowHeight),
                                                                    new Point(arrowFrontX, arrowY + UIConstants.ButtonArrowHeight)
                                                                });
            }

            // Icon
            if (_icon != null)
            {
                var imageAttributes = new ImageAttributes();
                // The colour of the icon's top-left pixel is keyed out, so every pixel of that
                // colour is drawn transparent.
                Color transparencyColor = _icon.GetPixel(0, 0);
                imageAttributes.SetColorKey(transparencyColor, transparencyColor);
                // The icon goes left of the text with the same 7-pixel gap used in the text
                // offset, centred vertically in the body.
                graphics.GdiGraphics.DrawImage(_icon, new Rectangle(textX - _icon.Width - 7, barLocation.Y + (innerHeight - _icon.Height) / 2, _icon.Width, _icon.Height), 0, 0, _icon.Width, _icon.Height, GraphicsUnit.Pixel, imageAttributes);
            }
        }
    }
}
