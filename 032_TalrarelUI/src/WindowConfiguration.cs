namespace Talrarel.UI {
    using System;
    using System.Windows;
    using Talrarel.Globals.Persistence;

    /// <summary>
    /// The saved position, size and state of a window. Built from a window when it closes, or from
    /// the settings (null when nothing was saved yet, which leaves the window where WPF puts it).
    /// </summary>
    public sealed class WindowConfiguration {
        private readonly Rect? _bounds;
        private readonly bool _isMaximized;

        public WindowConfiguration(Window window) {
            _bounds = window.WindowState == WindowState.Normal ? new Rect(window.Left, window.Top, window.Width, window.Height) : window.RestoreBounds;
            _isMaximized = window.WindowState == WindowState.Maximized;
        }

        public WindowConfiguration(PropertyBag serializationInfo) {
            if(serializationInfo == null) {
                return;
            }
            double left = serializationInfo.GetDouble("Left", double.NaN);
            double top = serializationInfo.GetDouble("Top", double.NaN);
            double width = serializationInfo.GetDouble("Width", double.NaN);
            double height = serializationInfo.GetDouble("Height", double.NaN);
            if(!double.IsNaN(left) && !double.IsNaN(top) && width > 0 && height > 0) {
                _bounds = new Rect(left, top, width, height);
            }
            _isMaximized = serializationInfo.GetBoolean("IsMaximized", false);
        }

        public PropertyBag Serialize() {
            var serializationInfo = new PropertyBag();
            if(_bounds.HasValue && !_bounds.Value.IsEmpty) {
                serializationInfo.AddValue("Left", _bounds.Value.Left);
                serializationInfo.AddValue("Top", _bounds.Value.Top);
                serializationInfo.AddValue("Width", _bounds.Value.Width);
                serializationInfo.AddValue("Height", _bounds.Value.Height);
            }
            serializationInfo.AddValue("IsMaximized", _isMaximized);
            return serializationInfo;
        }

        /// <summary>
        /// Puts the window at the saved place, if that place is still on the virtual screen.
        /// </summary>
        public void RestorePosition(Window window) {
            if(!_bounds.HasValue || _bounds.Value.IsEmpty) {
                return;
            }
            var screen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            if(!screen.IntersectsWith(_bounds.Value)) {
                return;
            }
            window.WindowStartupLocation = WindowStartupLocation.Manual;
            window.Left = _bounds.Value.Left;
            window.Top = _bounds.Value.Top;
            window.Width = _bounds.Value.Width;
            window.Height = _bounds.Value.Height;
        }

        /// <summary>
        /// Maximizes the window again if it was maximized when saved.
        /// </summary>
        public void RestoreState(Window window) {
            window.WindowState = _isMaximized ? WindowState.Maximized : WindowState.Normal;
        }
    }
}
