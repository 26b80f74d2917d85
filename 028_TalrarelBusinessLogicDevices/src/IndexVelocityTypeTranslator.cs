/*
 * Turns each IndexVelocityType value into the localized text shown to users, through one switch in
 * an extension method. Values that have no case fall back to the enum's own text, so every input
 * gets a string.
 */
namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// An enum used for mapping translations to index velocity types.
    /// </summary>
    public static class IndexVelocityTypeTranslator
    {
        /// <summary>
        /// Translates the index velocity type enum to its displayed string value.
        /// </summary>
        /// <param name="enumValue">The enum value to translate.</param>
        /// <returns>The translated value.</returns>
        public static string Translate(this IndexVelocityType enumValue)
        {
            // Each named member returns its own resource string, and the order of the cases has no
            // effect on the result.
            switch (enumValue)
            {
                case IndexVelocityType.VxMain:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_MainVx;

                case IndexVelocityType.VzMain:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_MainVz;

                case IndexVelocityType.VxBeam3:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_Vxbeam3;

                case IndexVelocityType.VxBeam4:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_Vxbeam4;

                case IndexVelocityType.AllVx:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_AverageofallVx;

                // Beam1 to Beam4 each map to a separate per-beam velocity string, not to one
                // shared string.
                case IndexVelocityType.Beam1:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_Beam1velocity;

                case IndexVelocityType.Beam2:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_Beam2velocity;

                case IndexVelocityType.Beam3:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_Beam3velocity;

                case IndexVelocityType.Beam4:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_Beam4velocity;

                case IndexVelocityType.VxObs1:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_VxObs1;

                case IndexVelocityType.VxObs2:
                    return Globals.Localization.Lang.Enum_IndexVelocityType_VxObs2;

                // Any value without a case goes to ToString(). A defined member gives its name,
                // and an integer cast to the enum that matches no member gives its number, such as
                // "42".
                default:
                    return enumValue.ToString();
            }
        }
    }
}
