namespace Talrarel.BusinessLogic.Devices
{
    public static class IqVelocityCellsTranslator
    {
        /// <summary>
        /// Localized display text for the velocity cell mode. Unlisted values fall back to the enum
        /// name.
        /// </summary>
        public static string Translate(this IqVelocityCells enumValue)
        {
            switch (enumValue)
            {
                case IqVelocityCells.Manual:
                    return Globals.Localization.Lang.Enum_IqVelocityCells_Manual;
                case IqVelocityCells.SmartPulse:
                    return Globals.Localization.Lang.Enum_IqVelocityCells_SmartPulse;
                default:
                    return enumValue.ToString();
            }
        }
    }
}
