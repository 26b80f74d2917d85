using System;

namespace TalteVan.Framework.Device
{
    /// <summary>
    /// This enumeration contains keypad keys that can be pressed by the user.
    /// </summary>
    public enum KeypadKey
    {
        Undefined,
        Select,
        ArrowUp,
        ArrowDown,
        ArrowLeft,
        ArrowRight,
        SoftLeft,
        SoftRight,
        Brightness,
        PowerShort,
        PowerLong,
        Backspace,
        /// <summary>
        /// Numeric0 restarts at 20, leaving a gap after Backspace; digit keys map as Numeric0 plus
        /// the digit, e.g. 7 gives 27.
        /// </summary>
        Numeric0 = 20,
        Numeric1,
        Numeric2,
        Numeric3,
        Numeric4,
        Numeric5,
        Numeric6,
        Numeric7,
        Numeric8,
        Numeric9,
        Decimal,
        UpArrowLeft = 40,
        Red,
        Menu,
        MenuCancel,
        Home
    }
}
