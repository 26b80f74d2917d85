using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Appearance;
using TalteVan.UI.Controls;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Home;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Core
{
    /// <summary>
    /// The stack of views of the program and the one window they are drawn in. The top view is
    /// shown and gets the keypad; views under it wait until it is popped. A popup view is one that
    /// returns to the view under it; views can also be put into the stack under the top one
    /// ("invisible"), so that popping the top view leads to them.
    /// </summary>
    public sealed class Navigator : IDisposable
    {
        private readonly List<View> _views = new List<View>();
        private readonly HostForm _form;
        private readonly KeypadManager _keypadManager;
        private Bitmap _bitmap;
        private int _slowOperationCount;
        private string _popupMessage;
        private int _popupMessageId;
        private bool _isDisposed;

        public Navigator()
        {
            _form = new HostForm(this);
            // The handle is made now so that Invoke works from other threads before the window
            // is shown.
            var handle = _form.Handle;
            GpsAndTimeIndicator = new GpsAndTimeIndicator();
            GpsAndTimeIndicator.Changed += (sender, e) => Refresh();
            _keypadManager = new KeypadManager(this);
        }

        public GpsAndTimeIndicator GpsAndTimeIndicator { get; private set; }

        public View TopView
        {
            get { return _views.LastOrDefault(); }
        }

        /// <summary>
        /// The view that the top view returns to.
        /// </summary>
        public View UnderTopView
        {
            get { return _views.Count > 1 ? _views[_views.Count - 2] : null; }
        }

        public Form GetHostForm()
        {
            return _form;
        }

        public void LoadStartupScreens()
        {
            PushNormalView(new HomeView());
        }

        public void PushNormalView(View view)
        {
            Push(view);
        }

        public void PushPopupView(View view)
        {
            Push(view);
        }

        /// <summary>
        /// The screen has no animation to switch on or off; the view is pushed either way.
        /// </summary>
        public void PushPopupView(View view, bool animate)
        {
            Push(view);
        }

        public void PushNormalView(View view, bool animate)
        {
            Push(view);
        }

        private void Push(View view)
        {
            AppContext.VerifyOnUIThread();
            _views.Add(view);
            view.Changed += ViewChanged;
            Refresh();
        }

        /// <summary>
        /// Puts a view under the top view; index 1 is just under it.
        /// </summary>
        public void AddInvisibleNormalView(View view, int index)
        {
            _views.Insert(_views.Count - index, view);
            view.Changed += ViewChanged;
        }

        public void AddInvisiblePopupView(View view, int index)
        {
            AddInvisibleNormalView(view, index);
        }

        /// <summary>
        /// Removes and disposes the view at the given depth under the top view.
        /// </summary>
        public void RemoveInvisibleView(int index)
        {
            var position = _views.Count - 1 - index;
            if (position < 0 || position >= _views.Count - 1)
            {
                return;
            }
            var view = _views[position];
            _views.RemoveAt(position);
            view.Changed -= ViewChanged;
            view.Dispose();
        }

        public void PopView()
        {
            PopView(true, 1);
        }

        /// <summary>
        /// With dispose false the popped view is kept alive for its caller.
        /// </summary>
        public void PopView(bool dispose)
        {
            PopView(dispose, 1);
        }

        public void PopView(bool dispose, int count)
        {
            AppContext.VerifyOnUIThread();
            for (int i = 0; i < count && _views.Count > 0; i++)
            {
                var view = _views[_views.Count - 1];
                _views.RemoveAt(_views.Count - 1);
                view.Changed -= ViewChanged;
                if (dispose)
                {
                    view.Dispose();
                }
            }
            if (_views.Count == 0)
            {
                // The home view was left: the program ends.
                _form.Close();
                return;
            }
            Refresh();
        }

        public void EnsureVisible(FormsX.Control control)
        {
            var top = TopView;
            if (top != null)
            {
                top.EnsureVisible(control);
            }
        }

        public void StartSlowOperation()
        {
            _slowOperationCount++;
            Cursor.Current = Cursors.WaitCursor;
            ForceRefresh();
        }

        public void FinishSlowOperation()
        {
            if (_slowOperationCount > 0)
            {
                _slowOperationCount--;
            }
            if (_slowOperationCount == 0)
            {
                Cursor.Current = Cursors.Default;
            }
            Refresh();
        }

        /// <summary>
        /// Shows a message over the current view for the given time.
        /// </summary>
        public void ShowPopupMessage(string message, int durationMs)
        {
            _popupMessage = message;
            var id = ++_popupMessageId;
            var timer = new Timer { Interval = Math.Max(durationMs, 1) };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                timer.Dispose();
                if (_popupMessageId == id)
                {
                    _popupMessage = null;
                    Refresh();
                }
            };
            timer.Start();
            Refresh();
        }

        public void Invoke(Action action)
        {
            if (_isDisposed || !_form.IsHandleCreated || !_form.InvokeRequired)
            {
                if (!_isDisposed)
                {
                    action();
                }
                return;
            }
            try
            {
                _form.Invoke(action);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
                // The window closed while the call was on its way.
            }
        }

        public void BeginInvoke(Action action)
        {
            if (_isDisposed || !_form.IsHandleCreated)
            {
                return;
            }
            try
            {
                _form.BeginInvoke(action);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Draws the screen now instead of on the next paint.
        /// </summary>
        public void ForceRefresh()
        {
            if (!_isDisposed && _form.IsHandleCreated)
            {
                _form.Refresh();
            }
        }

        private void ViewChanged(object sender, FormsX.ControlChangedEventArgs e)
        {
            if (sender == TopView)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            if (!_isDisposed && _form.IsHandleCreated)
            {
                _form.Invalidate();
            }
        }

        private void Paint(Graphics target)
        {
            if (_bitmap == null || _bitmap.Size != UIConstants.ScreenSize)
            {
                _bitmap = new Bitmap(UIConstants.ScreenSize.Width, UIConstants.ScreenSize.Height);
            }
            using (var graphics = new GraphicsX(_bitmap))
            {
                graphics.GdiGraphics.Clear(Theme.Background);
                var top = TopView;
                if (top != null)
                {
                    top.RenderToGraphics(graphics, Point.Empty);
                }
                GpsAndTimeIndicator.RenderToGraphics(graphics, Point.Empty);
                if (_popupMessage != null)
                {
                    var box = new Rectangle(20, 70, UIConstants.ScreenSize.Width - 40, 100);
                    graphics.GdiGraphics.FillRectangle(new SolidBrush(Theme.WindowHeaderFooterColor), box);
                    graphics.GdiGraphics.DrawRectangle(new Pen(Theme.WindowHeaderFooterSeparatorColor), box);
                    graphics.GdiGraphics.DrawString(_popupMessage, Fonts.GetFont(FontStyle.Bold), new SolidBrush(Theme.TextColor), Rectangle.Inflate(box, -6, -6), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }
            }
            target.DrawImage(_bitmap, 0, 0);
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            _keypadManager.Dispose();
            foreach (var view in _views.AsEnumerable().Reverse().ToArray())
            {
                view.Dispose();
            }
            _views.Clear();
            GpsAndTimeIndicator.Dispose();
            _isDisposed = true;
            _form.Dispose();
        }

        /// <summary>
        /// The window of the handheld screen.
        /// </summary>
        private sealed class HostForm : Form
        {
            private readonly Navigator _navigator;

            public HostForm(Navigator navigator)
            {
                _navigator = navigator;
                Text = "FlowTracker2";
                FormBorderStyle = FormBorderStyle.FixedSingle;
                MaximizeBox = false;
                ClientSize = UIConstants.ScreenSize;
                StartPosition = FormStartPosition.CenterScreen;
                SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                _navigator.Paint(e.Graphics);
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }
        }
    }
}
