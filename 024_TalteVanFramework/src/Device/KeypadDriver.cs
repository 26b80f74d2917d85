using System;

namespace TalteVan.Framework.Device
{
    /// <summary>
    /// Reports presses and releases of the handheld's keypad keys. On a PC (desktop mode) there
    /// is no keypad: keys come in through the window's keyboard events instead, so this driver
    /// never raises KeyEvent there.
    /// </summary>
    public class KeypadDriver : IDisposable
    {
        public event EventHandler<KeypadDriverEventArgs> KeyEvent;

        /// <summary>
        /// Hands a key change on to the listeners.
        /// </summary>
        protected void OnKeyEvent(KeypadKey key, KeypadKeyState state)
        {
            KeyEvent?.Invoke(this, new KeypadDriverEventArgs(key, state));
        }

        public void Dispose()
        {
            KeyEvent = null;
        }
    }
}
