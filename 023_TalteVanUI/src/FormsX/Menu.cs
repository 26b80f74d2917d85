/*
 * Keeps a pop-up list of menu buttons hidden until its soft button toggles it open. Each button
 * added as a child gets a click handler that hides the menu again. Opening moves focus to the
 * first item, and rendering draws a bordered panel behind the visible children.
 */
using System;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Appearance;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Pop-up list of menu buttons opened and closed with a soft button of its view; pressing one
    /// of its buttons closes it. Button positions are screen positions.
    /// </summary>
    public class Menu : ContainerControl
    {
        public Menu(View view, ButtonType buttonType)
        {
            View = view;
            FocusManager = new FocusManager(this);
            // Each press flips visibility; opening goes through the IsVisible setter below.
            Button = new Button(Lang.HH_Other_Menu, buttonType, (sender, e) => IsVisible = !IsVisible);
            IsVisible = false;
        }

        public View View { get; private set; }

        public FocusManager FocusManager { get; private set; }

        /// <summary>
        /// The soft button that opens and closes the menu.
        /// </summary>
        public Button Button { get; private set; }

        public override bool IsVisible
        {
            get { return base.IsVisible; }
            set
            {
                // Focus is reset only when the menu goes from hidden to shown, so setting true
                // while already open keeps the current item.
                if (value && !base.IsVisible && FocusManager != null)
                {
                    // Opening starts on the first item.
                    FocusManager.FocusedControl = null;
                    FocusManager.FocusNext();
                }
                base.IsVisible = value;
            }
        }

        public override T AddChild<T>(T child)
        {
            var button = child as Button;
            if (button != null)
            {
                // RemoveChild unhooks this handler, so a removed button no longer closes the menu.
                button.Click += ItemClick;
            }
            return base.AddChild(child);
        }

        public override void RemoveChild<T>(T child)
        {
            var button = child as Button;
            if (button != null)
            {
                button.Click -= ItemClick;
            }
            base.RemoveChild(child);
        }

        private void ItemClick(object sender, EventArgs e)
        {
            IsVisible = false;
        }

        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible)
            {
                return;
            }
            // Hidden children are left out, so the panel surrounds only drawn items.
            var visible = Children.Where(c => c.IsVisible).ToArray();
            if (visible.Any())
            {
                // The panel is the union of the visible frames grown 2 pixels each side: frames
                // spanning x 20 to 300 give 18 to 302.
                var panel = Rectangle.FromLTRB(visible.Min(c => c.Frame.Left) - 2, visible.Min(c => c.Frame.Top) - 2, visible.Max(c => c.Frame.Right) + 2, visible.Max(c => c.Frame.Bottom) + 2);
                panel.Offset(offset);
                graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.Background), panel);
                graphics.GdiGraphics.DrawRectangle(new Pen(Theme.WindowHeaderFooterSeparatorColor), panel);
            }
            // The panel is drawn first so the buttons sit on top of it.
            base.RenderToGraphics(graphics, offset);
        }
    }
}
