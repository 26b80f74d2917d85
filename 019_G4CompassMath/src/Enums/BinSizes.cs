namespace G4CompassMath.Enums
{
    /** \brief Used in mask generation, value can be zero to indicate automatic calculation.
     */
    public enum BinSizes
    {
        /// <summary>
        /// kBinSize_Auto requests automatic bin size calculation.
        /// </summary>
        kBinSize_Auto,
        kBinSize_Zero,
        kBinSize_1p0,
        kBinSize_1p5,
        kBinSize_2p0,
        kBinSize_3p0,
        kBinSize_4p5,
        kBinSize_5p0,
        kBinSize_6p0,
        kBinSize_7p5,
        kBinSize_9p0,
        kBinSize_10p0,
        kBinSize_12p0,
        kBinSize_15p0,
        kBinSize_18p0,
        kBinSize_22p5,
    }
}
