/*
 * Carries which keypad key an event concerns and its state, both fixed at construction.
 */
using System;

namespace TalteVan.Framework.Device
{
    public class KeypadDriverEventArgs : EventArgs
    {

        public KeypadDriverEventArgs(KeypadKey key, KeypadKeyState state)
        {
            Key = key;
            State = state;
        }

        public KeypadKey Key { get; private set; }
		
        public KeypadKeyState State { get; private set; }
    }
}
