using System;

namespace CALDAREX
{
    /// <summary>
    /// The exception the library throws; Code tells what failed. Without a message of its own, the
    /// message is the code's name.
    /// </summary>
    public class C4Exception : Exception
    {
        public C4Exception(ErrorCode code)
            : this(code, code.ToString())
        {
        }

        public C4Exception(ErrorCode code, string message)
            : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// The collected errors make up the message, one per line.
        /// </summary>
        public C4Exception(ErrorCode code, ErrorInfo[] errors)
            : this(code, string.Join(Environment.NewLine, Array.ConvertAll(errors, e => e.ToString())))
        {
        }

        public C4Exception(string message)
            : base(message)
        {
        }

        public ErrorCode Code { get; private set; }
    }
}
