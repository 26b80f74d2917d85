using System;

namespace TalteVan.Framework.Device
{
    /// <summary>
    /// Sent when the power button is released; IsLongPress tells a long press (shut down) from a
    /// tap (sleep/wake).
    /// </summary>
    public class PowerBoardPowerButtonUpEventArgs : EventArgs
    {
        public PowerBoardPowerButtonUpEventArgs(bool isLongPress)
        {
            IsLongPress = isLongPress;
        }

        public bool IsLongPress { get; private set; }
    }
}
