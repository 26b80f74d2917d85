/*
 * Supplies the localized title, probe-preparation message and data-collection message for each
 * kind of pressure sensor instant reading. All three methods switch over Calibration,
 * InstrumentDepth and TotalDepth and throw NotImplementedException for any other value. A new
 * InstantReadingType member therefore needs a case in each method before a view can show it.
 */
using System;
using TalteVan.Localization;

namespace TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorInstantReading
{
    public static class InstantReadingTypeExtensions
    {
        /// <summary>
        /// Title for the reading view, taken from the matching Title entry in Lang.
        /// </summary>
        public static string GetViewTitle(this InstantReadingType readingType)
        {
            switch(readingType)
            {
                case InstantReadingType.Calibration:
                    return Lang.HH_Utilities_PressureSensorInstantReading_Calibration_Title;
                case InstantReadingType.InstrumentDepth:
                    return Lang.HH_Utilities_PressureSensorInstantReading_InstrumentDepth_Title;
                case InstantReadingType.TotalDepth:
                    return Lang.HH_Utilities_PressureSensorInstantReading_TotalDepth_Title;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Probe preparation text, one PrepareProbe entry in Lang for each reading type.
        /// </summary>
        public static string GetPrepareMessage(this InstantReadingType readingType)
        {
            switch (readingType)
            {
                case InstantReadingType.Calibration:
                    return Lang.HH_Utilities_PressureSensorInstantReading_Calibration_PrepareProbe;
                case InstantReadingType.InstrumentDepth:
                    return Lang.HH_Utilities_PressureSensorInstantReading_InstrumentDepth_PrepareProbe;
                case InstantReadingType.TotalDepth:
                    return Lang.HH_Utilities_PressureSensorInstantReading_TotalDepth_PrepareProbe;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Text for the data collection step, from the matching DataCollection entry.
        /// </summary>
        public static string GetDataCollectionMessage(this InstantReadingType readingType)
        {
            switch (readingType)
            {
                case InstantReadingType.Calibration:
                    return Lang.HH_Utilities_PressureSensorInstantReading_Calibration_DataCollection;
                case InstantReadingType.InstrumentDepth:
                    return Lang.HH_Utilities_PressureSensorInstantReading_InstrumentDepth_DataCollection;
                case InstantReadingType.TotalDepth:
                    return Lang.HH_Utilities_PressureSensorInstantReading_TotalDepth_DataCollection;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
