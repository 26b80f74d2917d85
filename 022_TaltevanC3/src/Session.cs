using System;
using System.Windows.Forms;
using Comp3 = Taltevan.C3.Data;
using System.IO;
using Core = Taltevan.C3.ComputedData.Core;
using Taltevan.Shared;
using Taltevan.C3.ComputedData;
using Scroners = Taltevan.C3.Communications.Scroners;
using Spcma = Taltevan.C3.Communications.SpcmaModels;
using Ydff = Taltevan.C3.Communications.Ydff;

namespace Taltevan.C3
{
    //=======================================================================//
    public enum SessionType { Empty, Usb, Serial, Bluetooth, File }
    //=======================================================================//
    public delegate void ColorChangedHandler(Object sender, ColorChangeArgs e);
}
