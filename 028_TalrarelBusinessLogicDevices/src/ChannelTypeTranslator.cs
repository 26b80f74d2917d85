/*
 * Maps each ChannelType value to its localized display name from Lang, as an extension method.
 * TrapezoidClosed is shown as a trapezoidal culvert, and Equation as a stage-area equation.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.BusinessLogic.Devices
{
    public static class ChannelTypeTranslator
    {
        public static string Translate(this ChannelType enumValue)
        {
            switch (enumValue)
            {
                case ChannelType.Irregular:
                    return Lang.Enum_ChannelType_Irregularopenchannel;
                case ChannelType.TrapezoidOpen:
                    return Lang.Enum_ChannelType_Trapezoidalopenchannel;
                case ChannelType.TrapezoidClosed:
                    return Lang.Enum_ChannelType_Trapezoidalculvert;
                case ChannelType.RoundPipe:
                    return Lang.Enum_ChannelType_Roundpipe;
                case ChannelType.EllipsePipe:
                    return Lang.Enum_ChannelType_Ellipticalpipe;
                case ChannelType.IrregularPipe:
                    return Lang.Enum_ChannelType_Irregularpipe;
                case ChannelType.Equation:
                    return Lang.Enum_ChannelType_Stageareaequation;
                // None has its own localized text, so it is shown translated rather than as the
                // enum name.
                case ChannelType.None:
                    return Lang.Enum_ChannelType_None;
                // Any unlisted value, including an integer cast to ChannelType, is shown by its
                // ToString result.
                default:
                    return enumValue.ToString();
            }
        }
    }
}
