namespace CALDAREX.Peldetro
{
    /// <summary>
    /// Holds both a floating and an integer form of a unit conversion.
    /// </summary>
    public struct PeldetroUnitConversion
    {
        /// <summary>
        /// When this is set, the conversion fields are not set.
        /// </summary>
        public bool passThru;

        // Ideal conversion value. Set only if "passThru" is YS_FALSE.
        public double mul;
        public double off;
        public double reciprocalMul;

        // Practical integer version.
        public int intMul;
        public int intDiv;
        public int intOff;
    }
}
