namespace TalteVan.Framework.Data.MovingBoat
{
    using TalteVan.Globals;
    using TalteVan.Localization;

    /// <summary>
    /// Edge types.
    /// </summary>
    public static class EdgeTypeExtensions
    {
        /// <summary>
        /// Gets the friendly name.
        /// </summary>
        public static string Translate(this EdgeType enumValue)
        {
            switch (enumValue)
            {
                case EdgeType.LeftBank:
                    return Lang.Enum_MovingBoat_EdgeType_LeftBank;

                case EdgeType.RightBank:
                    return Lang.Enum_MovingBoat_EdgeType_RightBank;
                    
                default:
                    return GlobalUtilities.DefaultTranslate(enumValue);
            }
        }

        /// <summary>
        /// Translate the left edge to the right and back when appropriate
        /// </summary>
        public static EdgeType GetOtherEdge(this EdgeType enumValue)
        {
            // Any value that is not LeftBank maps to LeftBank.
            return enumValue == EdgeType.LeftBank ? EdgeType.RightBank : EdgeType.LeftBank;
        }

        /// <summary>
        /// Gets the calculations type.
        /// </summary>
        public static ushort ToCalculationsType(this EdgeType enumValue)
        {
            // The calculation code is 0 for the left bank and 1 for all others, matching the codes
            // read from files.
            return (ushort) (enumValue == EdgeType.LeftBank ? 0 : 1);
        }
        /// <summary>
        /// Converts a value saved in a dis file to an enum.
        /// </summary>
        public static EdgeType FromDisFile(uint value)
        {
            // Only 0 decodes as the left bank; every other stored value means the right bank.
            return value == 0 ? EdgeType.LeftBank : EdgeType.RightBank;
        }

        /// <summary>
        /// Converts a vale saved in a River Surveyor file to an enum
        /// </summary>
        public static EdgeType FromRivFile(ushort value)
        {
            return value == 0 ? EdgeType.LeftBank : EdgeType.RightBank;
        }
    }
}
