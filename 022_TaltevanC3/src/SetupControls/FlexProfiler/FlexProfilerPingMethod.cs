/*
 * Declares the three ping method choices for the flex profiler setup, IC, PC and BB, as a plain
 * enum.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

using Taltevan.Shared;
using Spcma = Taltevan.C3.Communications.SpcmaModels;
using Scroners = Taltevan.C3.Communications.Scroners;
using CBrazos2;
using Comp3 = Taltevan.C3.Data;
using Taltevan.C3.Communications.Ydff;
using Taltevan.C3.BasicControls;
using BV;

namespace Taltevan.C3.SetupControls.FlexProfiler
{
    /// <summary>
    /// The members take the implicit values 0, 1 and 2, so reordering them changes their numeric
    /// values.
    /// </summary>
    public enum FlexProfilerPingMethod
    {
        IC,
        PC,
        BB
    }
}
