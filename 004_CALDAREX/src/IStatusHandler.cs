/*
 * Reports an operation's start, progress, outcome and messages, inherits abort polling, and
 * exposes an error handler.
 */
namespace CALDAREX
{
    public interface IStatusHandler : IAbortHandler
    {
        void StartOperation(string name);
        void Progress(int current, int total);
        void Done(bool success);
        void StatusMessage(string text);

        IErrorHandler ErrorHandler { get; }
    }
}
