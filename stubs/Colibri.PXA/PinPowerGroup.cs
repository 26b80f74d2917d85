// Stand-in for the Colibri PXA board library's PinPowerGroup: pins switched together between
// their regular setting (high) and their off setting.
using System.Collections.Generic;

namespace Colibri.PXA
{
    public class PinPowerGroup
    {
        readonly Dictionary<int, bool> offValues = new Dictionary<int, bool>();
        bool enabled = true;

        public void AddPin(int sodimmPin, PinDirection offDirection, bool offValue)
        {
            offValues[sodimmPin] = offValue;
        }

        public void AddPin2(int sodimmPin, int regularAltFn, PinDirection regularDirection, PinDirection offDirection)
        {
            offValues[sodimmPin] = false;
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                foreach (KeyValuePair<int, bool> pin in offValues)
                    GpioPin.SetLevel(pin.Key, enabled ? !pin.Value : pin.Value);
            }
        }
    }
}
