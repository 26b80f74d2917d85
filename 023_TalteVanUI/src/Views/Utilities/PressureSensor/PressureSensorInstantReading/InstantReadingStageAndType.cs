/*
 * Two enums for instant pressure readings: the stages Preparing, Connecting, CollectingData, Done
 * and Cancelled, and the reading types Calibration, InstrumentDepth and TotalDepth.
 */
using TalteVan.UI.Controls;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using System.CodeDom;

namespace TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorInstantReading
{
    public enum InstantReadingStage
    {
        Preparing,
        Connecting,
        CollectingData,
        Done,
        Cancelled
    }
    public enum InstantReadingType
    {
        Calibration,
        InstrumentDepth,
        TotalDepth
    }
}
