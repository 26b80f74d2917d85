using System;

namespace Talrarel.Globals
{
    /// <summary>
    /// An error the user is told about while the program carries on; its message is shown as it
    /// is.
    /// </summary>
    [Serializable]
    public class NonfatalApplicationException : Exception
    {
        public NonfatalApplicationException(string message) : base(message) { }

        public NonfatalApplicationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
