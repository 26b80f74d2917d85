using System;

namespace Talrarel.Globals.Persistence
{
    /// <summary>
    /// Thrown by PropertyBag when a bag is used in the wrong mode, a name or type does not match,
    /// or saved text cannot be parsed.
    /// </summary>
    [Serializable]
    public class PersistenceException : Exception
    {
        public PersistenceException() { }

        public PersistenceException(string message) : base(message) { }

        public PersistenceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
