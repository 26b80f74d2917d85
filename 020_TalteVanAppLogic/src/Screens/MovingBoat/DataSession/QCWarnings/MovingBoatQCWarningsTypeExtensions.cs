/*
 * Turns a QC warning type into its localized display name, with one Lang resource for each type
 * handled in the switch.
 */
using System;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings
{
    public static class MovingBoatQCWarningsTypeExtensions
    {
        /// <summary>
        /// Each case returns the Lang entry named after the member. A value has to be listed here
        /// before it can be translated.
        /// </summary>
        public static string Translate(this MovingBoatQCWarningsType enumValue)
        {
            switch (enumValue)
            {
                case MovingBoatQCWarningsType.None:
                    return Lang.Enum_MovingBoatQCWarningsType_None;
                case MovingBoatQCWarningsType.BatteryVoltage:
                    return Lang.Enum_MovingBoatQCWarningsType_BatteryVoltage;
                case MovingBoatQCWarningsType.Edge:
                    return Lang.Enum_MovingBoatQCWarningsType_Edge;
                case MovingBoatQCWarningsType.NumberOfCells:
                    return Lang.Enum_MovingBoatQCWarningsType_NumberOfCells;
                case MovingBoatQCWarningsType.BottomTrack:
                    return Lang.Enum_MovingBoatQCWarningsType_BottomTrack;
                case MovingBoatQCWarningsType.GpsGga:
                    return Lang.Enum_MovingBoatQCWarningsType_GpsGga;
                case MovingBoatQCWarningsType.GpsVtg:
                    return Lang.Enum_MovingBoatQCWarningsType_GpsVtg;
                case MovingBoatQCWarningsType.Compass:
                    return Lang.Enum_MovingBoatQCWarningsType_Compass;
                case MovingBoatQCWarningsType.SystemSetup:
                    return Lang.Enum_MovingBoatQCWarningsType_SystemSetup;
                case MovingBoatQCWarningsType.MissingSamples:
                    return Lang.Enum_MovingBoatQCWarningsType_MissingSamples;
                case MovingBoatQCWarningsType.BeamSeparation:
                    return Lang.Enum_MovingBoatQCWarningsType_BeamSeparation;
                case MovingBoatQCWarningsType.Transect:
                    return Lang.Enum_MovingBoatQCWarningsType_Transect;
                case MovingBoatQCWarningsType.Temperature:
                    return Lang.Enum_MovingBoatQCWarningsType_Temperature;
                case MovingBoatQCWarningsType.Width:
                    return Lang.Enum_MovingBoatQCWarningsType_Width;
                case MovingBoatQCWarningsType.Area:
                    return Lang.Enum_MovingBoatQCWarningsType_Area;
                case MovingBoatQCWarningsType.TotalDischarge:
                    return Lang.Enum_MovingBoatQCWarningsType_TotalDischarge;
                case MovingBoatQCWarningsType.SubstitutedReference:
                    return Lang.Enum_MovingBoatQCWarningsType_SubstitutedReference;
                default:
                    // A value with no case, such as one cast from an unlisted number or a
                    // MovingBoatQCWarningsType member without a case here, throws instead of
                    // returning empty text. Every enum member that can reach this method needs its
                    // own case.
                    throw new ArgumentOutOfRangeException(nameof(enumValue), enumValue, null);
            }
        }
    }
}
