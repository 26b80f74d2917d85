using System;
using System.Windows.Threading;
using TalteVan.Globals.Tools;

namespace TalteVan.Clients.Wpf.Tools
{
    /// <summary>
    /// A running timer that ticks on the UI thread; Dispose stops it.
    /// </summary>
    public sealed class WpfDispatcherTimer : IDispatcherTimer
    {
        private readonly DispatcherTimer _timer;

        public WpfDispatcherTimer(TimeSpan interval)
        {
            _timer = new DispatcherTimer { Interval = interval };
            _timer.Tick += (sender, args) => Tick?.Invoke(this, EventArgs.Empty);
            _timer.Start();
        }

        public event EventHandler Tick;

        public void Dispose() => _timer.Stop();
    }
}
