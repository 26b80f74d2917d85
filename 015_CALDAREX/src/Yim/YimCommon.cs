namespace CALDAREX.Yim
{
    /// <summary>
    /// Common helpers the PRIVOTIX helper imports with "using static".
    /// </summary>
    public static class YimCommon
    {
        /// <summary>
        /// Sets count items from startIndex on to value. A negative count means through the end of
        /// the array, as in NumberArrayExtensions.
        /// </summary>
        public static void SetAll<T>(this T[] source, T value, int startIndex = 0, int count = -1)
        {
            if (count < 0 || startIndex + count > source.Length)
                count = source.Length - startIndex;

            for (int i = startIndex; i < startIndex + count; i++)
                source[i] = value;
        }
    }
}
