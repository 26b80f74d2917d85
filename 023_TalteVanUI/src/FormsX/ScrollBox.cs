using System.Drawing;
using System.Linq;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Container for more rows than fit between the title and the soft buttons; child frames are
    /// relative to the box, and it scrolls so that the focused control is in view.
    /// </summary>
    public class ScrollBox : ContainerControl
    {
        private int _scrollY;

        public ScrollBox()
            : this(UIConstants.DefaultScrollArea)
        {
        }

        public ScrollBox(Rectangle frame)
            : base(frame)
        {
        }

        /// <summary>
        /// Scrolls to the control when it is in this box; false when it is not.
        /// </summary>
        public bool EnsureVisible(Control control)
        {
            var child = Children.FirstOrDefault(c => c == control || (c is ContainerControl && ((ContainerControl)c).AllChildControls.Contains(control)));
            if (child == null)
            {
                return false;
            }
            var frame = child.Frame;
            var scrollY = _scrollY;
            if (frame.Bottom - scrollY > Frame.Height)
            {
                scrollY = frame.Bottom - Frame.Height + 4;
            }
            if (frame.Top - scrollY < 0)
            {
                scrollY = frame.Top - 4;
            }
            if (scrollY < 0)
            {
                scrollY = 0;
            }
            if (scrollY != _scrollY)
            {
                _scrollY = scrollY;
                NotifyChanged();
            }
            return true;
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible)
            {
                return;
            }
            var box = new Rectangle(Frame.Left + offset.X, Frame.Top + offset.Y, Frame.Width, Frame.Height);
            var clip = graphics.GdiGraphics.Clip;
            graphics.GdiGraphics.SetClip(box);
            foreach (var child in Children)
            {
                child.RenderToGraphics(graphics, new Point(box.Left, box.Top - _scrollY));
            }
            graphics.GdiGraphics.Clip = clip;

            // Arrows at the right edge tell that there is more above or below.
            int contentBottom = Children.Where(c => c.IsVisible).Select(c => c.Frame.Bottom).DefaultIfEmpty(0).Max();
            if (_scrollY > 0)
            {
                UIUtilities.DrawTopArrow(graphics, Theme.TextColor, box.Right - 6, box.Top + 1, 2);
            }
            if (contentBottom - _scrollY > Frame.Height)
            {
                UIUtilities.DrawBottomArrow(graphics, Theme.TextColor, box.Right - 6, box.Bottom - 1, 2);
            }
        }
    }
}
