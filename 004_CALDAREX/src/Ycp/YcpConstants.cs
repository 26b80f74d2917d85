/*
 * Holds a single limit of 4096 for the size of variable result data.
 */
namespace CALDAREX.Ycp
{
    public static class YcpConstants
    {
        public const int YCP_MAX_VAR_RESULT_DATA_SIZE = 4096;
    }
}
