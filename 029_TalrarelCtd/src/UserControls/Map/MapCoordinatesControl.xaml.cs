/*
 * Declares two map options: mouse modes for panning, selecting or adding to a selection, and
 * whether the coordinates display is hidden, on one line or on two lines.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Ribbon.Filter;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.Files;

namespace Talrarel.Ctd.UserControls.Map
{
    public enum MouseMode
    {
        Pan,
        Select,
        AddToSelection
    }

    public enum MapCoordinatesControlType
    {
        Hidden,
        OneLine,
        TwoLines
    }
}
