/*
 * Carries the row number and keypad key of a key press on a table row; both are fixed at
 * construction.
 */
using System;
using TalteVan.Framework.Device;

namespace TalteVan.UI.FormsX
{
    public class TableRowKeyPressedEventArgs : EventArgs
    {
        public TableRowKeyPressedEventArgs(int row, KeypadKey key)
        {
            Row = row;
            Key = key;
        }
        public int Row { get; private set; }
        public KeypadKey Key { get; private set; }
    }
}
