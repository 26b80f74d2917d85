namespace TalteVan.Globals
{
    public static class StringFormats
    {
        /// <summary>
        /// A number format with up to the given count of decimals; trailing zeros are dropped, so
        /// 3 gives "0.###" and 1.5 shows as "1.5".
        /// </summary>
        public static string GetDoubleFormat(int decimals)
        {
            return decimals > 0 ? "0." + new string('#', decimals) : "0";
        }
    }
}
