/*
 * Names the five ways a cast's samples can be chosen for display. Translate gives each its
 * localized text and is written as value.Translate().
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.CtdFiles
{
    /// <summary>
    /// Which samples of a cast the charts and file lists show.
    /// </summary>
    public enum SampleListType
    {
        Raw,
        Processed,
        DownOnly,
        UpOnly,
        DownAndUp
    }

    public static class SampleListTypeTranslator
    {
        public static string Translate(this SampleListType enumValue)
        {
            switch (enumValue)
            {
                case SampleListType.Raw:
                    return Lang.Common_SampleListType_Raw;
                case SampleListType.Processed:
                    return Lang.Common_SampleListType_Processed;
                case SampleListType.DownOnly:
                    return Lang.Common_SampleListType_Down;
                case SampleListType.UpOnly:
                    return Lang.Common_SampleListType_Up;
                case SampleListType.DownAndUp:
                    return Lang.Common_SampleListType_DownAndUp;
                default:
                    // A value outside the five named ones, such as (SampleListType)7, falls back
                    // to its number as text, "7".
                    return enumValue.ToString();
            }
        }
    }
}
