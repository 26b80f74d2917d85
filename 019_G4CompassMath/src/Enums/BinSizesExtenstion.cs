/*
 * Converts BinSizes enum members into plain numbers through a single extension method, with -1
 * returned for Auto and for anything not listed.
 */
namespace G4CompassMath.Enums
{
    public static class BinSizesExtenstion
    {
        /// <summary>
        /// Each named size returns its number, so kBinSize_4p5 gives 4.5 and kBinSize_Zero gives 0.
        /// kBinSize_Auto and any value without a case both give -1, so -1 alone cannot tell them
        /// apart.
        /// </summary>
        public static double Translate(this BinSizes enumValue)
        {
            switch (enumValue)
            {
                case BinSizes.kBinSize_Auto: return -1;
                case BinSizes.kBinSize_Zero: return 0;
                case BinSizes.kBinSize_1p0: return 1;
                case BinSizes.kBinSize_1p5: return 1.5;
                case BinSizes.kBinSize_2p0: return 2;
                case BinSizes.kBinSize_3p0: return 3;
                case BinSizes.kBinSize_4p5: return 4.5;
                case BinSizes.kBinSize_5p0: return 5;
                case BinSizes.kBinSize_6p0: return 6;
                case BinSizes.kBinSize_7p5: return 7.5;
                case BinSizes.kBinSize_9p0: return 9;
                case BinSizes.kBinSize_10p0: return 10;
                case BinSizes.kBinSize_12p0: return 12;
                case BinSizes.kBinSize_15p0: return 15;
                case BinSizes.kBinSize_18p0: return 18;
                case BinSizes.kBinSize_22p5: return 22.5;
                default: return -1;
            }
        }
    }
}
