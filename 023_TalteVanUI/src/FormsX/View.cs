using System;
using System.Drawing;
using System.Linq;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;
using TalteVan.UI.Core;
using TalteVan.UI.Tools;

namespace TalteVan.UI.FormsX
{
    /// <summary>
    /// Defines a view.
    /// </summary>
    public abstract class View : ContainerControl, IDisposable
    {
        /// <summary>
        /// One bold font is created per view and used only for the title.
        /// </summary>
        private readonly Font _font = Fonts.GetFont(FontStyle.Bold);
        private Menu _menu;

        /// <summary>
        /// Initializes a new instance of the <see cref="View"/> class.
        /// </summary>
        /// <param name="title">Title of the view.</param>
        protected View(string title)
            : base(new Rectangle(0, 0, UIConstants.ScreenSize.Width, UIConstants.ScreenSize.Height))
        {
            Title = title;
            // The focus manager is created after the base constructor, so it sees a view whose
            // frame is already the full screen.
            FocusManager = new FocusManager(this);
        }

        /// <summary>
        /// Title of the view.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Focus manager.
        /// </summary>
        public FocusManager FocusManager { get; private set; }

        /// <summary>
        /// Access to the left soft button, if set.
        /// </summary>
        public Button LeftSoftButton { get; protected set; }

        /// <summary>
        /// Access to the right soft button, if set.
        /// </summary>
        public Button RightSoftButton { get; protected set; }

        /// <summary>
        /// Sets the menu for the view.
        /// </summary>
        public Menu Menu
        {
            get
            {
                return _menu;
            }

            set
            {
                if (_menu != null)
                {
                    // A view can hold only one menu; setting it a second time, even to null,
                    // throws.
                    throw new InvalidOperationException("Menu already set");
                }
                // A null value throws a NullReferenceException here, after the menu check above.
                if (value.Button.ButtonType == ButtonType.SoftLeft && LeftSoftButton != null)
                {
                    throw new InvalidOperationException("Left button already set");
                }
                if (value.Button.ButtonType == ButtonType.SoftRight && RightSoftButton != null)
                {
                    throw new InvalidOperationException("Right button already set");
                }
                _menu = value;
                // The menu is added before its button, so the AddChild override then moves the
                // menu after the button to keep it on top.
                AddChild(_menu);
                // Any button type other than SoftLeft is treated as the right soft button.
                if (value.Button.ButtonType == ButtonType.SoftLeft)
                {
                    LeftSoftButton = AddChild(_menu.Button);
                }
                else
                {
                    RightSoftButton = AddChild(_menu.Button);
                }
            }
        }

        /// <inheritdoc/>
        public override T AddChild<T>(T child)
        {
            base.AddChild(child);
            // Runs on every AddChild, including children added after the menu is set, so the menu
            // always stays the last child drawn.
            if (_menu != null && _menu != Children.Last())
            {
                // Keep the menu as the last child so that it is rendered on top
                Children.Remove(_menu);
                Children.Add(_menu);
            }
            return child;
        }

        /// <summary>
        /// Accessor for the navigator.
        /// </summary>
        protected static Navigator Navigator
        {
            get
            {
                return AppContext.Navigator;
            }
        }

        /// <summary>
        /// Ensures the <paramref name="control"/> is visible in the view by scrolling the view if necessary.
        /// </summary>
        /// <param name="control">Control to make visible.</param>
        public virtual void EnsureVisible(Control control)
        {
            // Only direct child scroll boxes are asked, and the first one that reports it contains
            // the control stops the search.
            foreach (var scrollBox in Children.OfType<ScrollBox>())
            {
                if (scrollBox.EnsureVisible(control))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Indicates whether the view is the top view.
        /// </summary>
        public bool IsTopView
        {
            get
            {
                // Compares by reference with the navigator's current top view; a view not pushed
                // on the navigator is never the top view.
                return Navigator.TopView == this;
            }
        }

        /// <summary>
        /// Handler for keypad keypresses, overridden by views to handle specific keys.
        /// </summary>
        /// <param name="key">Key that was pressed.</param>
        /// <param name="state">State of the keypress.</param>
        /// <returns>True if the <paramref name="key"/> was handled by this control.  False if this control
        /// did not handle the press.</returns>
        public virtual bool HandleKeypadKey(KeypadKey key, KeypadKeyState state)
        {
            return false;
        }

        /// <inheritdoc/>
        public override void RenderToGraphics(GraphicsX graphics, Point offset)
        {
            if (!IsVisible)
            {
                return;
            }
            var pt = new Point(Frame.Left + offset.X, Frame.Top + offset.Y);

            // Draw the header
            graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.WindowHeaderFooterColor), pt.X, pt.Y, Frame.Width, 33);
            graphics.DrawLine(Theme.WindowHeaderFooterSeparatorColor, pt.X, pt.Y + 33, pt.X + Frame.Width, pt.Y + 33);

            // Draw the title text
            graphics.GdiGraphics.DrawString(Title, _font, new SolidBrush(Theme.TextColor), new RectangleF(pt.X + 55, pt.Y + 2, Frame.Width - 110, 32), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            // Draw the footer if one is present
            if (LeftSoftButton != null || RightSoftButton != null)
            {
                graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.WindowHeaderFooterColor), pt.X, pt.Y + Frame.Height - 33, Frame.Width, 33);
                graphics.DrawLine(Theme.WindowHeaderFooterSeparatorColor, pt.X, pt.Y + Frame.Height - 34, pt.X + Frame.Width, pt.Y + Frame.Height - 34);
            }

            // Children are drawn after the header and footer so buttons and the menu appear over
            // the bands.
            base.RenderToGraphics(graphics, offset);
        }

        /// <summary>
        /// Indicates whether this control has been disposed.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Disposes of the view.
        /// </summary>
        /// <param name="disposing">True when actually disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // Only sets the flag; subclasses release their own resources before calling this base
            // method.
            IsDisposed = true;
        }

        /// <summary>
        /// Disposes of the view.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
