/*
 * Text control drawn with GDI. It stores its text, alignments, color and font, and each setter
 * calls NotifyChanged only when the value actually changes. RenderToGraphics draws the text inside
 * the control's frame shifted by the caller's offset, with both alignments converted to a
 * StringFormat.
 */
using System.Drawing;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    public sealed class Label : Control
    {
        /// <summary>
        /// Null text means nothing is drawn.
        /// </summary>
        private string _text;
        /// <summary>
        /// By default text is centered horizontally and vertically, in the theme's text color and
        /// the default font.
        /// </summary>
        private HorizontalAlignment _horizontalAlignment = HorizontalAlignment.Center;
        private VerticalAlignment _verticalAlignment = VerticalAlignment.Middle;
        private Color _color = Theme.TextColor;
        private Font _font = Fonts.GetFont();

        public Label()
        {
        }

        public Label(Rectangle frame) : base(frame)
        {
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Assigning the same text (strings compare by value) returns without
                // NotifyChanged, so no redundant change is signalled.
                if (_text == value)
                {
                    return;
                }
                _text = value;
                NotifyChanged();
            }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return _horizontalAlignment;
            }
            set
            {
                if (_horizontalAlignment == value)
                {
                    return;
                }
                _horizontalAlignment = value;
                NotifyChanged();
            }
        }

        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                if (_verticalAlignment == value)
                {
                    return;
                }
                _verticalAlignment = value;
                NotifyChanged();
            }
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (_color == value)
                {
                    return;
                }
                _color = value;
                NotifyChanged();
            }
        }

        public Font Font
        {
            get
            {
                return _font;
            }
            set
            {
                if (_font == value)
                {
                    return;
                }
                _font = value;
                NotifyChanged();
            }
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            // Drawing is skipped when the label is hidden, has no text, or has a Transparent
            // color.
            if (!IsVisible)
            {
                return;
            }
            if (_text == null || _color == Color.Transparent)
            {
                return;
            }
            // Example: a Frame at (10, 20) drawn with offset (5, 5) gives a layout rectangle at
            // (15, 25) with the frame's width and height.
            var drawPoint = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);
            // The text is laid out in the whole frame rectangle, and the alignments position it
            // within it. A VerticalAlignment other than Top, Middle or Bottom makes
            // ToStringAlignment throw NotImplementedException.
            graphics.GdiGraphics.DrawString(_text, _font, new SolidBrush(_color), new RectangleF(drawPoint.X, drawPoint.Y, Frame.Width, Frame.Height), new StringFormat { Alignment = HorizontalAlignment.ToStringAlignment(), LineAlignment = VerticalAlignment.ToStringAlignment() });
        }
    }
}
