/*
 * Provides the shared drawing and error display for input controls that carry a label. Subclasses
 * call RenderBase with their label, their display text and their arrow states. RenderBase paints
 * the focus highlight, places the label to the left of or above a fixed text box, trims the
 * content to fit and draws optional left and right arrow cells. ShowError swaps the label for a
 * message and starts a timed thread that clears it after 3.5 seconds. A counter ensures that only
 * the most recent error's timer clears it. DrawOneOrTwoLineString wraps long labels at a
 * parenthesis or between words.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.FormsX
{
	/// <summary>
	/// Subclasses supply focus state, focus release and key handling, and render by calling
	/// RenderBase.
	/// </summary>
	public abstract class ControlWithLabel : Control, ICanDisplayError
	{
	    private readonly Font _font = Fonts.GetFont(FontStyle.Bold);
        private Color? _frameColorOverride;

		protected ControlWithLabel(Rectangle frame, ControlWithLabelConfiguration labelConfiguration) : base(frame)
		{
			LabelConfiguration = labelConfiguration;
		}

		public IValidation Validation { get; protected set; }
		public ControlWithLabelConfiguration LabelConfiguration { get; private set; }
        /// <summary>
        /// Used for the text box border instead of the label colour when set; an error colour still
        /// takes precedence.
        /// </summary>
        public Color? FrameColorOverride
        {
            get { return _frameColorOverride; }
            set
            {
                if (_frameColorOverride == value)
                {
                    return;
                }

                _frameColorOverride = value;
                NotifyChanged();
            }
        }

        public abstract bool IsFocused { get; set; }
        public abstract bool CanReleaseFocus { get; }
        public abstract void HandleKeypadKey(KeypadKey key, KeypadKeyState state);

	    /// <summary>
	    /// leftButtonPressed and rightButtonPressed are null when that side has no arrow; true
	    /// draws the arrow inverted as pressed, false draws it plain.
	    /// </summary>
	    protected void RenderBase(GraphicsX graphics, Point offset, string label, string text, bool? leftButtonPressed, bool? rightButtonPressed)
	    {
            // While an error is showing, its message replaces the label and the error colour is
            // used for the label, the border and the content.
            bool displayErrorMessage = _errorMessage != null;
	        if (displayErrorMessage)
	        {
	            label = _errorMessage;
	        }

            // Draw frame around control
	        Point frameLocation = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);
            if (IsFocused)
            {
                // The highlight spans the full frame width but is inset 2 pixels at top and
                // bottom.
                Rectangle selectionRectangle = new Rectangle(frameLocation.X, frameLocation.Y + 2, Frame.Width, Frame.Height - 4);
                graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.FocusColor), selectionRectangle);

                if (displayErrorMessage)
                {
                    graphics.GdiGraphics.DrawRectangle(new Pen(Theme.ErrorFocusColor, UIConstants.SelectionLineWidth), selectionRectangle);
                }
            }

            // Colour precedence is error first, then focus, then normal text.
            Color labelColor = displayErrorMessage ? Theme.ErrorFocusColor : IsFocused ? Theme.FocusTextColor : Theme.TextColor;

	        Rectangle textBoxLocation;

	        switch (LabelConfiguration)
	        {
                case ControlWithLabelConfiguration.Left:
	            {
	                int labelX = frameLocation.X + UIConstants.ControlWithLabelFrameMargin;
	                // The label takes whatever width is left of the fixed-width input box once the
	                // gap and both frame margins are removed.
	                int labelWidth = Frame.Width - UIConstants.ControlInputWidth - UIConstants.ControlWithLabelTextBoxMargin - UIConstants.ControlWithLabelFrameMargin*2;

	                // The label rectangle extends LabelLeftMargin beyond labelX on both sides; the
	                // text box is centred vertically in the frame.
	                Rectangle labelLocation = new Rectangle(labelX - UIConstants.ControlWithLabelLabelLeftMargin, frameLocation.Y, labelWidth + UIConstants.ControlWithLabelLabelLeftMargin * 2, Frame.Height);
	                textBoxLocation = new Rectangle(labelX + labelWidth + UIConstants.ControlWithLabelTextBoxMargin, frameLocation.Y + (Frame.Height - UIConstants.ControlWithLabelTextBoxHeight) / 2, UIConstants.ControlInputWidth, UIConstants.ControlWithLabelTextBoxHeight);

                    // With the small font the label area loses 2 pixels at top and bottom.
                    if (AppSettings.FontSize == UIConstants.SmallFontSize)
                    {
                        labelLocation = new Rectangle(labelLocation.Left, labelLocation.Top + 2, labelLocation.Width, labelLocation.Height - 4);
                    }

	                DrawOneOrTwoLineString(graphics, label, labelLocation, _font, new SolidBrush(labelColor));
	                break;
	            }

                default:
	            {
                    // Top layouts place the text box 10 pixels above the frame bottom, spanning
                    // the frame width minus both margins, and give the label all the space above
                    // it.
                    textBoxLocation = new Rectangle(frameLocation.X + UIConstants.ControlWithLabelFrameMargin, frameLocation.Y + Frame.Height - 10 - UIConstants.ControlWithLabelTextBoxHeight, Frame.Width - UIConstants.ControlWithLabelFrameMargin * 2, UIConstants.ControlWithLabelTextBoxHeight);
	                Rectangle labelLocation = new Rectangle(textBoxLocation.Left, frameLocation.Y, textBoxLocation.Width, textBoxLocation.Top - frameLocation.Y);
                    // TopAlignedToLeft aligns the label to the left; any other top layout centres
                    // it.
                    graphics.GdiGraphics.DrawString(
                        label,
                        _font,
                        new SolidBrush(labelColor),
                        labelLocation,
                        new StringFormat
                        {
                            Alignment = LabelConfiguration == ControlWithLabelConfiguration.TopAlignedToLeft ? StringAlignment.Near : StringAlignment.Center,
                            LineAlignment = StringAlignment.Center
                        });
	                break;
	            }
	        }

            // Border colour is the error colour, else FrameColorOverride, else the label colour.
            Pen pen = new Pen(displayErrorMessage ? Theme.ErrorFocusColor : FrameColorOverride ?? labelColor);
            graphics.GdiGraphics.DrawRectangle(pen, textBoxLocation);

            // Calculate dimensions for text inside text box
            Rectangle textBoxContentLocation = new Rectangle(textBoxLocation.Left + UIConstants.ControlWithLabelTextBoxContentMargin + (leftButtonPressed.HasValue ? UIConstants.ControlWithLabelArrowHeight : 0), textBoxLocation.Top, textBoxLocation.Width - UIConstants.ControlWithLabelTextBoxContentMargin - (leftButtonPressed.HasValue ? UIConstants.ControlWithLabelArrowHeight * 2 : 0),
                                                             textBoxLocation.Height);
            // The content area starts after the content margin. When leftButtonPressed has a
            // value, the area is also shifted right by one arrow cell and narrowed by two.
            SizeF contentSize = graphics.GdiGraphics.MeasureString(text, _font);

            // Text that fits is centred. Overflowing text in a focused control without arrows is
            // right-aligned so its end stays visible; any other overflowing text is left-aligned.
            StringAlignment contentAlignment = contentSize.Width < textBoxContentLocation.Width ? StringAlignment.Center : IsFocused && !leftButtonPressed.HasValue ? StringAlignment.Far : StringAlignment.Near;
            // Remove trailing characters if necessary to fit within text box
	        if (contentSize.Width >= textBoxContentLocation.Width && text.Contains("¦"))
	        {
	            // Characters are cut from the end until the part running from the first '¦' to the
	            // end measures less than the content width minus one font size. Text before the
	            // marker is not shortened.
	            while (true)
	            {
	                SizeF visibleSize = graphics.GdiGraphics.MeasureString(text.Substring(text.IndexOf("¦", StringComparison.Ordinal)), _font);
	                if (visibleSize.Width < textBoxContentLocation.Width - _font.Size)
	                {
	                    break;
	                }
	                text = text.Remove(text.Length - 1);
	            }
	        }

            // On desktop, remove text that does not fit
            if (GlobalConstants.IsRunningOnDesktop && contentAlignment == StringAlignment.Far)
            {
                // On desktop only, right-aligned text loses leading characters one at a time until
                // the whole string fits, so its end stays visible.
                while (graphics.GdiGraphics.MeasureString(text, _font).Width > textBoxContentLocation.Width)
                {
                    text = text.Substring(1);
                }
            }

            // Draw text box content
            graphics.GdiGraphics.DrawString(
                text,
                _font,
                new SolidBrush(labelColor),
                textBoxContentLocation,
                new StringFormat
                {
                    Alignment = contentAlignment,
                    LineAlignment = StringAlignment.Center
                });

            // Draw arrows if necessary
	        if (leftButtonPressed.HasValue)
	        {
	            // A pressed arrow is drawn inverted: its cell is filled with the label colour and
	            // the triangle takes the box background (focus colour or theme background). An
	            // unpressed arrow is only a triangle in the label colour.
	            var backgroundColor = new SolidBrush(labelColor);
	            var textBoxColor = new SolidBrush(IsFocused ? Theme.FocusColor : Theme.Background);

                if (leftButtonPressed.Value)
                {
                    graphics.GdiGraphics.FillRectangle(backgroundColor, textBoxLocation.Left, textBoxLocation.Top, UIConstants.ControlWithLabelArrowHeight, textBoxLocation.Height);
                }
                // Left triangle: tip 2 pixels in from the box's left edge at mid-height, base 4
                // pixels further right, 8 pixels tall.
                graphics.GdiGraphics.FillPolygon(leftButtonPressed.Value ? textBoxColor : backgroundColor,
                                                 new[]
                                                     {
                                                         new Point(textBoxLocation.Left + 4 - 2, textBoxLocation.Top + textBoxLocation.Height / 2),
                                                         new Point(textBoxLocation.Left + 4 + 2, textBoxLocation.Top + textBoxLocation.Height / 2 - 4),
                                                         new Point(textBoxLocation.Left + 4 + 2, textBoxLocation.Top + textBoxLocation.Height / 2 + 4)
                                                     });
	        }
            if (rightButtonPressed.HasValue)
            {
                var backgroundColor = new SolidBrush(labelColor);
                var textBoxColor = new SolidBrush(IsFocused ? Theme.FocusColor : Theme.Background);
                if (rightButtonPressed.Value)
                {
                    // The right cell starts ControlWithLabelArrowHeight-1 pixels in from the box's
                    // right edge.
                    graphics.GdiGraphics.FillRectangle(backgroundColor, textBoxLocation.Left + textBoxLocation.Width - UIConstants.ControlWithLabelArrowHeight + 1, textBoxLocation.Top, UIConstants.ControlWithLabelArrowHeight, textBoxLocation.Height);
                }
                // Mirror of the left triangle, measured from Right minus
                // ControlWithLabelArrowHeight, so the tip points right.
                graphics.GdiGraphics.FillPolygon(rightButtonPressed.Value ? textBoxColor : backgroundColor,
                                                 new[]
                                                     {
                                                         new Point(textBoxLocation.Right - UIConstants.ControlWithLabelArrowHeight + 4 + 2 + 1, textBoxLocation.Top + textBoxLocation.Height / 2),
                                                         new Point(textBoxLocation.Right - UIConstants.ControlWithLabelArrowHeight + 4 - 2 + 1, textBoxLocation.Top + textBoxLocation.Height / 2 - 4),
                                                         new Point(textBoxLocation.Right - UIConstants.ControlWithLabelArrowHeight + 4 - 2 + 1, textBoxLocation.Top + textBoxLocation.Height / 2 + 4)
                                                     });
            }
	    }

	    /// <summary>
	    /// Uses the label-left layout.
	    /// </summary>
	    protected static Rectangle GetFrame(int centerY)
	    {
	        return GetFrame(centerY, ControlWithLabelConfiguration.Left);
	    }

        protected static Rectangle GetFrame(int centerY, ControlWithLabelConfiguration labelConfiguration)
        {
            // Centred horizontally at ControlWithLabelCenterX with the shared width; the height
            // depends on whether the label sits to the left or on top.
            return UIUtilities.GetFrame(true, new Point(UIConstants.ControlWithLabelCenterX, centerY), new Size(UIConstants.ControlWithLabelWidth, labelConfiguration == ControlWithLabelConfiguration.Left ? UIConstants.ControlWithLabelHeightLabelLeft : UIConstants.ControlWithLabelHeightLabelTop));
        }

        /// <summary>
        /// Draws text on one or two lines
        /// </summary>
        public static void DrawOneOrTwoLineString(GraphicsX graphics, string text, Rectangle box, Font font, Brush brush)
		{
            // Text that fits skips the splitting and goes straight to the single-line draw at the
            // end.
            SizeF currentSize = graphics.GdiGraphics.MeasureString(text, font);

			if (currentSize.Width > box.Width)
			{
                // The first choice splits before the last '(': 'Flow depth (m)' becomes 'Flow
                // depth' and '(m)'. This split is used only if each half is strictly narrower than
                // the box.
                int splitDepth = text.LastIndexOf('(');
                if (splitDepth >= 0)
                {
                    string part1 = text.Substring(0, splitDepth).Trim();
                    string part2 = text.Substring(splitDepth);

                    SizeF part1Size = graphics.GdiGraphics.MeasureString(part1, font);
                    if (part1Size.Width < box.Width)
                    {
                        SizeF part2Size = graphics.GdiGraphics.MeasureString(part2, font);
                        if (part2Size.Width < box.Width)
                        {
                            RendererHelper.DrawTwoLineString(graphics.GdiGraphics, part1, part2, box, font, brush);
                            return;
                        }
                    }
                }

				// Otherwise words are packed greedily. Empty entries from repeated spaces are
				// dropped, and words join the first line while it stays narrower than the box. The
				// first word is always kept, even if it is too wide on its own.
				string[] parts = text.Split(new[] { ' ' }).Where(s => !String.IsNullOrEmpty(s)).ToArray();
                if (parts.Length > 1)
                {
                    string firstPart = parts[0];

                    int index = 1;
                    while (index < parts.Length)
                    {
                        if (graphics.GdiGraphics.MeasureString(firstPart + " " + parts[index], font).Width >= box.Width)
                        {
                            break;
                        }
                        firstPart += " " + parts[index];
                        index++;
                    }

                    // If every word fits on the first line once extra spaces are removed, that
                    // joined text is drawn on one line. A single word is also drawn on one line,
                    // left at full length.
                    if (index >= parts.Length)
                    {
                        text = firstPart;
                    }
                    else
                    {
                        // The remaining words are rejoined with single spaces to form the second
                        // line. For 'Water temperature sensor' where only 'Water temperature'
                        // fits, 'sensor' goes below.
                        string secondPart = parts.Skip(index).Aggregate((concat, part) => concat + " " + part);
                        RendererHelper.DrawTwoLineString(graphics.GdiGraphics, firstPart, secondPart, box, font, brush);
                        return;
                    }
                }
			}

            // Single line, left-aligned and centred vertically in the box.
            graphics.GdiGraphics.DrawString(
                text,
                font,
                brush,
                box,
                new StringFormat
                {
                    Alignment = StringAlignment.Near,
                    LineAlignment = StringAlignment.Center
                });

		}

		#region Error Handling

        private string _errorMessage;
        /// <summary>
        /// Identifies the most recent ShowError call, so an earlier timer cannot clear a newer
        /// message.
        /// </summary>
        private int _errorMessageId;

        public virtual void ShowError(string message)
        {
            _errorMessage = message;

            // Each call increments the id; the captured copy lets the timer tell whether another
            // error was shown during its wait.
            _errorMessageId++;
            int errorMessageIdCached = _errorMessageId;

            NotifyChanged();

            // A background thread waits 3500 ms and clears the message through
            // AppContext.SafeInvoke only if no later ShowError has run. As a background thread it
            // does not keep the process alive, and an abort ends it quietly.
            new Thread(() =>
                 {
                     try
                     {
                         Thread.Sleep(3500);

                         if (_errorMessageId == errorMessageIdCached)
                         {
                             AppContext.SafeInvoke(() =>
                                                       {
                                                           _errorMessage = null;
                                                           NotifyChanged();
                                                       });
                         }
                     }
                     catch (ThreadAbortException)
                     {
                     }
                 })
                {
                    IsBackground = true
                }.Start();
        }

        /// <summary>
        /// Clears the message at once and redraws, without waiting for the timer.
        /// </summary>
        protected void ClearError()
        {
            _errorMessage = null;
            NotifyChanged();
        }

		#endregion
    }
}
