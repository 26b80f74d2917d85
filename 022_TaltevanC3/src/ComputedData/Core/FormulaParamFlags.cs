using System;
using System.Windows.Forms;

namespace Taltevan.C3.ComputedData.Core
{
    /// <summary>
    /// Specifies the basic characteristics of a formula parameter.
    /// </summary>
    [Flags]
    public enum FormulaParamFlags
    {
        /// <summary>
        /// Zero means no bits are set.
        /// </summary>
        Unknown = 0,
        DataField = 1,
        CfgItem = 2,
        Object = 0x10,
        Value = 0x20,
        /// <summary>
        /// 0x110 is 0x100 | 0x10, so SpecialObject also carries the Object bit.
        /// </summary>
        SpecialObject = 0x110,
        ReturnParameter = 0x1000,
        Array = 0x10000,
        Burst = 0x20000
    }
}
