/*
 * Sampling state codes for stopped, ready and sampling, numbered 0 to 2.
 */
namespace CALDAREX.Yss
{
    public enum YssStatus
    {
        Stopped = 0x00,
        Ready   = 0x01,
        Sampling= 0x02,
    }
}
