/*
 * Helpers for the Data-side TrackReference enum: display text, conversion to the Calculations-side
 * enum of the same name, and decoding of the byte code read by FromRivFile. Both enums are called
 * TrackReference, so every use is written with its full namespace to keep them apart.
 */
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
    public static class TrackReferenceExtensions
    {
        /// <summary>
        /// The four known references have their own text, and other values fall back to
        /// DefaultTranslate.
        /// </summary>
        public static string Translate(this TalteVan.Framework.Data.TrackReference enumValue)
        {
            switch (enumValue)
            {
                case TalteVan.Framework.Data.TrackReference.BottomTrack:
                    return Lang.Enum_TrackReference_BottomTrack;
                case TalteVan.Framework.Data.TrackReference.Gga:
                    return Lang.Enum_TrackReference_Gga;
                case TalteVan.Framework.Data.TrackReference.Vtg:
                    return Lang.Enum_TrackReference_Vtg;
                case TalteVan.Framework.Data.TrackReference.System:
                    return Lang.Enum_TrackReference_System;
                default:
                    return enumValue.DefaultTranslate();
            }
        }

        /// <summary>
        /// Maps each member to the Calculations member of the same name. Values outside the four
        /// known ones throw NotImplementedException.
        /// </summary>
        public static TalteVan.Framework.Calculations.TrackReference ToCalculationsType(this TalteVan.Framework.Data.TrackReference enumValue)
        {
            switch (enumValue)
            {
                case TalteVan.Framework.Data.TrackReference.BottomTrack:
                    return TalteVan.Framework.Calculations.TrackReference.BottomTrack;
                case TalteVan.Framework.Data.TrackReference.Gga:
                    return TalteVan.Framework.Calculations.TrackReference.Gga;
                case TalteVan.Framework.Data.TrackReference.Vtg:
                    return TalteVan.Framework.Calculations.TrackReference.Vtg;
                case TalteVan.Framework.Data.TrackReference.System:
                    return TalteVan.Framework.Calculations.TrackReference.System;
                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Byte codes decode as 0 to System, 1 to BottomTrack, 2 to Gga and 3 to Vtg, and any other
        /// byte throws. This table differs from the order in which the other methods list the
        /// members.
        /// </summary>
        public static TalteVan.Framework.Data.TrackReference FromRivFile(byte value)
        {
            switch (value)
            {
                case 0:
                    return TalteVan.Framework.Data.TrackReference.System;
                case 1:
                    return TalteVan.Framework.Data.TrackReference.BottomTrack;
                case 2:
                    return TalteVan.Framework.Data.TrackReference.Gga;
                case 3:
                    return TalteVan.Framework.Data.TrackReference.Vtg;
                default:
                    throw new System.NotImplementedException();
            }
        }
    }
}
