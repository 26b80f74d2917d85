/*
 * Contract for polling whether an operation should stop, given a millisecond count.
 */
namespace CALDAREX
{
    public interface IAbortHandler
    {
        bool CheckAbort(int milliseconds);
    }
}
