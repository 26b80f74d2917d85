/*
 * Receives a reported error as an unsigned numeric code plus a message.
 */
namespace CALDAREX
{
    public interface IErrorHandler
    {
        void Error(uint code, string message);
    }
}
